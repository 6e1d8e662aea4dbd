/*
 * Tests QueryDataService's filtered branch read and the metric-definition seeding job against the
 * live database. Each test inserts its own rows through Insert, whose SaveChanges writes generated
 * keys back onto the objects, so later rows and queries can use those Ids. A finally block then
 * removes the rows through Delete. Values unique to the test, a random company id or a GUID name,
 * keep other rows in the shared database out of the assertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Controllers;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// QueryDataService over the shared RetailCamControlPanel database: each test writes rows with values of its
    /// own and removes them afterwards.
    /// </summary>
    public class QueryDataServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the sample configuration is applied
        /// before each one.
        /// </summary>
        public QueryDataServiceTests()
        {
            SampleConfig.Use();
        }

        [Fact]
        public void GetFfbranchesWhere_ReturnsTheMatchingRowsOnly()
        {
            // A fresh id means the CompanyId filter below matches only the three rows this test
            // writes.
            long companyId = UniqueId();
            var branches = new List<Ffbranches>
            {
                new Ffbranches { CompanyId = companyId, BranchName = "open-1", IsDeleted = false },
                new Ffbranches { CompanyId = companyId, BranchName = "open-2", IsDeleted = false },
                new Ffbranches { CompanyId = companyId, BranchName = "deleted", IsDeleted = true }
            };
            // Inserting before the try means a failed insert leaves nothing for the finally block
            // to delete.
            Insert(branches);
            try
            {
                var queryDataService = new QueryDataService(new RetailCamControlPanelContext());

                // Of the three rows, only "deleted" fails the IsDeleted == false part of the
                // filter, so two names come back.
                List<Ffbranches> found = queryDataService.GetFfbranchesWhere(w => w.CompanyId == companyId && w.IsDeleted == false);

                // The names are sorted first, since the query gives no order.
                Assert.Equal(new[] { "open-1", "open-2" }, found.Select(s => s.BranchName).OrderBy(o => o));
            }
            finally
            {
                Delete(branches);
            }
        }

        [Fact]
        public void SeedingMetricDefinition_GivesACompanyWithAVisitorCapacityItsTwoSO01Definitions()
        {
            var company = new Companies { CompanyName = "seed-" + Guid.NewGuid().ToString("N") };
            Insert(new List<Companies> { company });
            // company.Id is usable here because Insert's SaveChanges has filled in the generated
            // key.
            var branch = new Ffbranches { CompanyId = company.Id, BranchName = company.CompanyName };
            Insert(new List<Ffbranches> { branch });
            var capacity = new VisitorCapacities { Type = 2, TypeId = branch.Id, Capacity = 50, LiveThreshold1 = 30, LiveThreshold2 = 50 };
            Insert(new List<VisitorCapacities> { capacity });
            // The job tags each definition with this server's GUID; a server row is added only when there is none.
            var server = new ServerIdentifications { Guid = Guid.NewGuid().ToString() };
            bool addedServer = false;
            using (var db = new RetailCamControlPanelContext())
            {
                // If a server row already exists, it is left as it is and is not removed at the
                // end.
                if (!db.ServerIdentifications.Any())
                {
                    Insert(new List<ServerIdentifications> { server });
                    addedServer = true;
                }
            }
            try
            {
                var result = (ResponseVM)new DataMigrationController(new RetailCamControlPanelContext()).SeedingMetricDefinition().Value;

                Assert.True(result.IsSuccessful, result.ErrorMessage);
                using (var db = new RetailCamControlPanelContext())
                {
                    // Sorting by ThresholdCount puts the warning-level definition (1) before the
                    // max-capacity one (2), which is the order the next assertions expect.
                    var definitions = db.MetricDefinitions.Where(w => w.CompanyId == company.Id).OrderBy(o => o.ThresholdCount).ToList();
                    Assert.Equal(new[] { 1, 2 }, definitions.Select(s => s.ThresholdCount));
                    Assert.All(definitions, d => Assert.Equal("SO01", d.MetricCode));
                    Assert.Equal(new[] { "Human Occupancy Warning Level", "Human Occupancy Max. Capacity" }, definitions.Select(s => s.ThresholdDefinition));
                    Assert.All(definitions, d => Assert.Equal(Guid.Parse(Helpers.Utility.GetServerGuid()), d.ServerGuid));
                }
            }
            finally
            {
                // Cleanup runs in reverse order of insertion: definitions made by the job first,
                // then capacity, branch and company.
                using (var db = new RetailCamControlPanelContext())
                {
                    db.MetricDefinitions.RemoveRange(db.MetricDefinitions.Where(w => w.CompanyId == company.Id));
                    db.SaveChanges();
                }
                Delete(new List<VisitorCapacities> { capacity });
                Delete(new List<Ffbranches> { branch });
                Delete(new List<Companies> { company });
                if (addedServer)
                {
                    Delete(new List<ServerIdentifications> { server });
                }
            }
        }

        private static long UniqueId()
        {
            // Masking with int.MaxValue clears the sign bit, so a hash of -5 becomes 2147483643
            // and the result stays between 1,000,000,000 and 3,147,483,647.
            return 1_000_000_000L + (Guid.NewGuid().GetHashCode() & int.MaxValue);
        }

        /// <summary>
        /// Each call uses its own context and disposes it, so the entities leave untracked but
        /// carry their generated keys.
        /// </summary>
        private static void Insert<T>(List<T> rows) where T : class
        {
            using (var db = new RetailCamControlPanelContext())
            {
                db.Set<T>().AddRange(rows);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// The rows must already hold their keys, which Insert gave them; RemoveRange attaches them
        /// by key and deletes them.
        /// </summary>
        private static void Delete<T>(List<T> rows) where T : class
        {
            using (var db = new RetailCamControlPanelContext())
            {
                db.Set<T>().RemoveRange(rows);
                db.SaveChanges();
            }
        }
    }
}
