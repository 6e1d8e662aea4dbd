/*
 * Reads and writes rows in two Entity Framework Core databases: call records in the internal
 * dashboard store, and branch, occupancy, metric, health-check, capacity and server rows in the
 * retail camera control panel store. Each method opens its own short-lived context in a using
 * block, runs one query or one batch write, and disposes the context before returning. Queries are
 * materialized inside the block with ToList or FirstOrDefault, so callers get detached entities.
 * Write methods take such lists back and persist them with AddRange or UpdateRange followed by one
 * SaveChanges call.
 */
using AutoMapper;
using DataManagerAPI.Databases.InternalDashboard;
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using Ffbranches = DataManagerAPI.Databases.RetailCamControlPanel.Ffbranches;
using FfbranchMinuteOccupancyValues = DataManagerAPI.Databases.RetailCamControlPanel.FfbranchMinuteOccupancyValues;
using FfbranchOperatingHours = DataManagerAPI.Databases.RetailCamControlPanel.FfbranchOperatingHours;
using FfbranchSummaryDailyReports = DataManagerAPI.Databases.RetailCamControlPanel.FfbranchSummaryDailyReports;
using MetricDefinitions = DataManagerAPI.Databases.RetailCamControlPanel.MetricDefinitions;
using MetricThresholdConfigurations = DataManagerAPI.Databases.RetailCamControlPanel.MetricThresholdConfigurations;
using SiteHealthChecks = DataManagerAPI.Databases.RetailCamControlPanel.SiteHealthChecks;
using VisitorCapacities = DataManagerAPI.Databases.RetailCamControlPanel.VisitorCapacities;
using ServerIdentifications = DataManagerAPI.Databases.RetailCamControlPanel.ServerIdentifications;
using FreePbxs = DataManagerAPI.Databases.InternalDashboard.FreePbxs;

namespace DataManagerAPI.Service
{
    public class InternalDashboardQueryDataService
    {
        private readonly InternalDashboardContext internalDashboardContext;
        private readonly IMapper _mapper;

        public InternalDashboardQueryDataService(InternalDashboardContext
            internalDashboardContext, IMapper mapper)
        {
            this.internalDashboardContext = internalDashboardContext;
            _mapper=mapper;
        }

        public List<string> GetExistingCdrData()
        {
            List<string> existingCdrDatas = new List<string>();
            // The context is created here and disposed at the end of the block, so the query must
            // be fully materialized with ToList inside it; a deferred query returned past this
            // point would fail when enumerated.
            using (var db = new InternalDashboardContext())
            {
                // Loads the UniqueId of every stored call record with no filter, so the list grows
                // with the whole table.
                existingCdrDatas = db.FreePbxs.Select(s => s.UniqueId).ToList();
            }
            return existingCdrDatas;
        }

        public DateTime? GetExistingDate()
        {
            DateTime? existingCdrDatas = null;
            using (var db = new InternalDashboardContext())
            {
                // Sorting by CallDate descending and taking the first value gives the latest call
                // date. On an empty table FirstOrDefault yields the default of CallDate's type
                // instead of throwing.
                existingCdrDatas = db.FreePbxs.OrderByDescending(s=>s.CallDate).Select(x=>x.CallDate).FirstOrDefault();
            }
            return existingCdrDatas;
        }

        /// <summary>
        /// The predicate is an expression tree rather than a delegate, so the provider translates
        /// it into the SQL WHERE clause and only matching rows are fetched. For example, passing b
        /// =&gt; true returns every branch row. The other Where methods below follow the same
        /// pattern.
        /// </summary>
        public List<Ffbranches> GetFfbranchesWhere(System.Linq.Expressions.Expression<Func<Ffbranches, bool>> predicate)
        {
            var ffbranches = new List<Ffbranches>();
            using (var db = new RetailCamControlPanelContext())
            {
                // ToList runs the query while the context is still open; the returned entities are
                // no longer tracked once it is disposed.
                ffbranches = db.Ffbranches.Where(predicate).ToList();
            }
            return ffbranches;
        }

        public List<FfbranchMinuteOccupancyValues> GetFfbranchMinuteOccupancyValuesWhere(System.Linq.Expressions.Expression<Func<FfbranchMinuteOccupancyValues, bool>> predicate)
        {
            var ffbranchMinuteOccupancyValues = new List<FfbranchMinuteOccupancyValues>();
            using (var db = new RetailCamControlPanelContext())
            {
                ffbranchMinuteOccupancyValues = db.FfbranchMinuteOccupancyValues.Where(predicate).ToList();
            }
            return ffbranchMinuteOccupancyValues;
        }

        public List<FfbranchOperatingHours> GetFfbranchOperatingHoursWhere(System.Linq.Expressions.Expression<Func<FfbranchOperatingHours, bool>> predicate)
        {
            var ffbranchOperatingHours = new List<FfbranchOperatingHours>();
            using (var db = new RetailCamControlPanelContext())
            {
                ffbranchOperatingHours = db.FfbranchOperatingHours.Where(predicate).ToList();
            }
            return ffbranchOperatingHours;
        }

        public List<FfbranchSummaryDailyReports> GetFfbranchSummaryDailyReportsWhere(System.Linq.Expressions.Expression<Func<FfbranchSummaryDailyReports, bool>> predicate)
        {
            var ffbranchSummaryDailyReports = new List<FfbranchSummaryDailyReports>();
            using (var db = new RetailCamControlPanelContext())
            {
                ffbranchSummaryDailyReports = db.FfbranchSummaryDailyReports.Where(predicate).ToList();
            }
            return ffbranchSummaryDailyReports;
        }

        public List<MetricDefinitions> GetMetricDefinitionsWhere(System.Linq.Expressions.Expression<Func<MetricDefinitions, bool>> predicate)
        {
            var metricDefinitions = new List<MetricDefinitions>();
            using (var db = new RetailCamControlPanelContext())
            {
                metricDefinitions = db.MetricDefinitions.Where(predicate).ToList();
            }
            return metricDefinitions;
        }

        public List<MetricThresholdConfigurations> GetMetricThresholdConfigurationWhere(System.Linq.Expressions.Expression<Func<MetricThresholdConfigurations, bool>> predicate)
        {
            var metricThresholdConfiguration = new List<MetricThresholdConfigurations>();
            using (var db = new RetailCamControlPanelContext())
            {
                metricThresholdConfiguration = db.MetricThresholdConfigurations.Where(predicate).ToList();
            }
            return metricThresholdConfiguration;
        }

        /// <summary>
        /// Returns a single row without any filter or ordering, so which row comes back depends on
        /// the provider when the table holds more than one.
        /// </summary>
        public ServerIdentifications GetServerIdentifications()
        {
            var serverIdentifications = new ServerIdentifications();
            using (var db = new RetailCamControlPanelContext())
            {
                // FirstOrDefault returns null on an empty table, which replaces the instance
                // created above, so callers can receive null.
                serverIdentifications =db.ServerIdentifications.FirstOrDefault();
            }
            return serverIdentifications;
        }

        public List<SiteHealthChecks> GetSiteHealthCheckWhere(System.Linq.Expressions.Expression<Func<SiteHealthChecks, bool>> predicate)
        {
            var settings = new List<SiteHealthChecks>();
            using (var db = new RetailCamControlPanelContext())
            {
                settings = db.SiteHealthChecks.Where(predicate).ToList();
            }
            return settings;
        }

        public List<VisitorCapacities> GetVisitorCapacitiesWhere(System.Linq.Expressions.Expression<Func<VisitorCapacities, bool>> predicate)
        {
            var visitorCapacities = new List<VisitorCapacities>();
            using (var db = new RetailCamControlPanelContext())
            {
                visitorCapacities = db.VisitorCapacities.Where(predicate).ToList();
            }
            return visitorCapacities;
        }

        /// <summary>
        /// Inserts the whole list as new call records in one SaveChanges call. By default EF Core
        /// wraps SaveChanges in a transaction, so if it fails, none of the batch is stored. Rows
        /// whose keys already exist cause the save to fail.
        /// </summary>
        public void AggregationFreePbxAddRange(List<FreePbxs> datas)
        {
            using (var db = new InternalDashboardContext())
            {
                // AddRange marks every entity as Added; nothing is written until SaveChanges runs.
                db.FreePbxs.AddRange(datas);
                db.SaveChanges();
            }
        }

        public void MetricThresholdConfigurationAddRange(List<MetricThresholdConfigurations> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                db.MetricThresholdConfigurations.AddRange(datas);
                db.SaveChanges();
            }
        }
        /// <summary>
        /// Entities loaded by the query methods are detached because their context has been
        /// disposed. UpdateRange attaches them to this new context as Modified, matched by primary
        /// key, so every property is written back, not just the changed ones.
        /// </summary>
        public void FfAreaMinuteOccupancyValueUpdateRange(List<Databases.RetailCamControlPanel.FfareaMinuteOccupancyValues> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // An entity in the list whose key has no matching row makes SaveChanges throw, and
                // the whole batch is not saved.
                db.FfareaMinuteOccupancyValues.UpdateRange(datas);
                db.SaveChanges();
            }
        }
        /// <summary>
        /// Writes back branch minute occupancy rows the same way, with one UpdateRange and one
        /// SaveChanges for the whole list.
        /// </summary>
        public void FfBranchMinuteOccupancyValueUpdateRange(List<FfbranchMinuteOccupancyValues> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                db.FfbranchMinuteOccupancyValues.UpdateRange(datas);
                db.SaveChanges();
            }
        }
        /// <summary>
        /// Persists threshold configuration edits; new configurations go through
        /// MetricThresholdConfigurationAddRange instead, since UpdateRange expects existing rows.
        /// </summary>
        public void MetricThresholdConfigurationUpdateRange(List<MetricThresholdConfigurations> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                db.MetricThresholdConfigurations.UpdateRange(datas);
                db.SaveChanges();
            }
        }
        /// <summary>
        /// Writes back health-check rows, for example those read earlier through
        /// GetSiteHealthCheckWhere, in one save.
        /// </summary>
        public void SiteHealthCheckUpdateRange(List<SiteHealthChecks> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                db.SiteHealthChecks.UpdateRange(datas);
                db.SaveChanges();
            }
        }
    }
}
