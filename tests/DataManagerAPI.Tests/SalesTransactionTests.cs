/*
 * Exercises the bulk sales import endpoint end to end. Each test seeds branches under a random
 * company id through RetailCamControlPanelContext and posts rows through the shared fixture's HTTP
 * client. It then reads the SalesTransactions table back to check what was stored. Rows are
 * matched on date plus branch code: a second import for a pair it has already seen must rewrite
 * that row in place, and any new pair must add a row. Each test deletes its transactions and
 * branches in a finally block, so tests sharing the database do not see each other's rows.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// SalesTransaction/BulkImportSalesData over HTTP: rows keyed by date and branch code are inserted or updated.
    /// </summary>
    [Collection("Program")]
    public class SalesTransactionTests
    {
        /// <summary>
        /// Shared fixture of the Program collection; its Client carries every request these tests
        /// make.
        /// </summary>
        private readonly ProgramFixture program;

        public SalesTransactionTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Serializes the rows to JSON and posts them with the company id in the query string, then
        /// parses the reply. It blocks on Result, so a failed request surfaces as an exception in
        /// the test. A reply that is not a JSON object makes JObject.Parse throw.
        /// </summary>
        private JObject Import(long companyId, object rows)
        {
            var content = new StringContent(JsonConvert.SerializeObject(rows), Encoding.UTF8, "application/json");
            return JObject.Parse(program.Client.PostAsync("SalesTransaction/BulkImportSalesData?CompanyId=" + companyId, content).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void BulkImportSalesData_UpdatesTheRowOfTheSameDateAndBranch_AndInsertsTheRest()
        {
            // Gives a company id between 930000000 and 939999999. Rows of separate runs are
            // unlikely to share it, and the branch codes embed it for the same reason.
            long companyId = 930000000L + Random.Shared.Next(10000000);
            var north = new Ffbranches { CompanyId = companyId, BranchCode = "N" + companyId, BranchName = "North" };
            var south = new Ffbranches { CompanyId = companyId, BranchCode = "S" + companyId, BranchName = "South" };
            using (var db = new RetailCamControlPanelContext())
            {
                db.Ffbranches.AddRange(north, south);
                // SaveChanges fills north.Id and south.Id, which the queries below use to find the
                // stored transactions.
                db.SaveChanges();
            }
            var day1 = new DateTime(2025, 3, 1);
            var day2 = new DateTime(2025, 3, 2);
            try
            {
                JObject first = Import(companyId, new[] {
                    new { Date = day1, BranchCode = north.BranchCode, TransactionCount = 5, SalesAmount = 100.5 },
                    new { Date = day1, BranchCode = south.BranchCode, TransactionCount = 3, SalesAmount = 30.0 } });
                Assert.Equal(200, (int)first["Status"]);
                long northDay1Id;
                using (var db = new RetailCamControlPanelContext())
                {
                    // Keeps the id of the first north row so the next import can be shown to
                    // update that row rather than replace it.
                    northDay1Id = db.SalesTransactions.Single(s => s.BranchId == north.Id).Id;
                }

                // Sends the north/day1 key again with new figures, plus a new north/day2 key.
                // South is left out, so its day1 row must survive unchanged.
                Import(companyId, new[] {
                    new { Date = day1, BranchCode = north.BranchCode, TransactionCount = 7, SalesAmount = 140.0 },
                    new { Date = day2, BranchCode = north.BranchCode, TransactionCount = 1, SalesAmount = 9.0 } });

                using (var db = new RetailCamControlPanelContext())
                {
                    var rows = db.SalesTransactions.Where(s => s.BranchId == north.Id || s.BranchId == south.Id).OrderBy(o => o.BranchId).ThenBy(o => o.Date).ToList();
                    // Expects three rows: north day1 updated to 7 and 140.0, north day2 inserted
                    // with 1, and south day1 still holding 3 from the first import.
                    Assert.Equal(3, rows.Count);
                    var northDay1 = rows.Single(r => r.BranchId == north.Id && r.Date == day1);
                    // An unchanged primary key shows the row was updated in place.
                    Assert.Equal(northDay1Id, northDay1.Id);
                    Assert.Equal(7, northDay1.TransactionCount);
                    Assert.Equal(140.0, northDay1.SalesAmount);
                    Assert.Equal(1, rows.Single(r => r.BranchId == north.Id && r.Date == day2).TransactionCount);
                    Assert.Equal(3, rows.Single(r => r.BranchId == south.Id).TransactionCount);
                }
            }
            finally
            {
                // Runs even after a failed assertion; the transactions and the company's branches
                // go in one SaveChanges.
                using var db = new RetailCamControlPanelContext();
                db.SalesTransactions.RemoveRange(db.SalesTransactions.Where(s => s.BranchId == north.Id || s.BranchId == south.Id));
                db.Ffbranches.RemoveRange(db.Ffbranches.Where(b => b.CompanyId == companyId));
                db.SaveChanges();
            }
        }

        [Fact]
        public void BulkImportSalesData_LooksBranchCodesUpInTheGivenCompanyOnly()
        {
            long companyId = 930000000L + Random.Shared.Next(10000000);
            var branch = new Ffbranches { CompanyId = companyId, BranchCode = "X" + companyId, BranchName = "Other company's" };
            using (var db = new RetailCamControlPanelContext())
            {
                db.Ffbranches.Add(branch);
                db.SaveChanges();
            }
            try
            {
                // Posts the branch's code under companyId + 1, where no branch carries that code,
                // so the lookup must find nothing.
                Import(companyId + 1, new[] { new { Date = new DateTime(2025, 3, 1), BranchCode = branch.BranchCode, TransactionCount = 5, SalesAmount = 914.14 } });

                using var db = new RetailCamControlPanelContext();
                Assert.False(db.SalesTransactions.Any(s => s.BranchId == branch.Id));
                // Also checks that the unmatched row was not stored under a default branch id of
                // 0; the distinctive amount 914.14 identifies it.
                Assert.False(db.SalesTransactions.Any(s => s.BranchId == 0 && s.SalesAmount == 914.14)); // nor under branch 0
            }
            finally
            {
                using var db = new RetailCamControlPanelContext();
                // The cleanup also matches a branch-0 row with that amount, so a stray insert does
                // not linger for later runs.
                db.SalesTransactions.RemoveRange(db.SalesTransactions.Where(s => s.BranchId == branch.Id || (s.BranchId == 0 && s.SalesAmount == 914.14)));
                db.Ffbranches.Remove(branch);
                db.SaveChanges();
            }
        }
    }
}
