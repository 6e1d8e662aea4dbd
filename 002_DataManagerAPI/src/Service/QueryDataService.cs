/*
 * Runs reads and batch writes against the RetailCamControlPanel database. Each read takes an
 * expression predicate, applies it to one table or view in SQL, and loads the matches into a list
 * before its short-lived context is disposed. GetServerIdentifications is the exception: it takes
 * the first row it finds. The write methods add or update a whole list and commit it with one
 * SaveChanges. Calls share no state, so they can run in any order. Rows returned by a read can be
 * edited and passed to the matching UpdateRange method, which attaches them to a new context.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Reads and writes RetailCamControlPanel rows for the services and controllers (the GraphQL reads are in
    /// QueryDataService.GraphQL.cs). As in InternalDashboardQueryDataService, each call opens and disposes a
    /// context of its own rather than the one given, so calls may run side by side (as the async loops of
    /// DataRetrieverController do) and the returned entities are detached.
    /// </summary>
    public partial class QueryDataService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public QueryDataService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        /// <summary>
        /// Because the predicate is an expression tree rather than a compiled delegate, Where folds
        /// it into the SQL, so only matching rows leave the database. A null predicate makes Where
        /// throw ArgumentNullException.
        /// </summary>
        public List<AllServerBranchView> GetAllServerBranchViewWhere(Expression<Func<AllServerBranchView, bool>> predicate)
        {
            // This is only a starting value: ToList always replaces it, and gives an empty list,
            // never null, when no row matches.
            var allServerBranchView = new List<AllServerBranchView>();
            using (var db = new RetailCamControlPanelContext())
            {
                // ToList must run inside the using block, because it executes the query while the
                // context is open; an unexecuted query returned from here would fail once the
                // context is disposed.
                allServerBranchView = db.AllServerBranchView.Where(predicate).ToList();
            }
            return allServerBranchView;
        }

        /// <summary>
        /// Each call queries through its own fresh context, so two consecutive calls can see
        /// different data if rows change between them.
        /// </summary>
        public List<AllServerDeviceView> GetAllServerDeviceViewsWhere(Expression<Func<AllServerDeviceView, bool>> predicate)
        {
            var allServerDeviceView = new List<AllServerDeviceView>();
            using (var db = new RetailCamControlPanelContext())
            {
                allServerDeviceView = db.AllServerDeviceView.Where(predicate).ToList();
            }
            return allServerDeviceView;
        }

        /// <summary>
        /// Once this returns, no live context tracks the rows, so edits made to them are lost
        /// unless the rows are passed to a method that attaches and saves them.
        /// </summary>
        public List<AreaCameraLinkageView> GetAreaCameraLinkageViewWhere(Expression<Func<AreaCameraLinkageView, bool>> predicate)
        {
            var areaCameraLinkageView = new List<AreaCameraLinkageView>();
            using (var db = new RetailCamControlPanelContext())
            {
                areaCameraLinkageView = db.AreaCameraLinkageView.Where(predicate).ToList();
            }
            return areaCameraLinkageView;
        }

        /// <summary>
        /// An empty result is a list with Count 0; for example, a predicate on an id that no row
        /// carries still returns a usable list.
        /// </summary>
        public List<AreaPlots> GetAreaPlotsWhere(Expression<Func<AreaPlots, bool>> predicate)
        {
            var areaPlots = new List<AreaPlots>();
            using (var db = new RetailCamControlPanelContext())
            {
                areaPlots = db.AreaPlots.Where(predicate).ToList();
            }
            return areaPlots;
        }

        /// <summary>
        /// Returns every matching row as a list, even when the caller expects one branch; picking
        /// the single entry, or handling an empty list, is left to the caller.
        /// </summary>
        public List<BranchCurrentLocalTimeInfo> GetBranchCurrentLocalTimeInfo(Expression<Func<BranchCurrentLocalTimeInfo, bool>> predicate)
        {
            var branchCurrentLocalTimeInfo = new List<BranchCurrentLocalTimeInfo>();
            using (var db = new RetailCamControlPanelContext())
            {
                branchCurrentLocalTimeInfo = db.BranchCurrentLocalTimeInfo.Where(predicate).ToList();
            }
            return branchCurrentLocalTimeInfo;
        }

        /// <summary>
        /// A predicate such as x =&gt; true reads the whole table into memory in one query, so a
        /// broad predicate costs as much as the table is large.
        /// </summary>
        public List<BusBusTripLink> GetBusBusTripLinks(Expression<Func<BusBusTripLink, bool>> predicate)
        {
            var busBusTripLink = new List<BusBusTripLink>();
            using (var db = new RetailCamControlPanelContext())
            {
                busBusTripLink = db.BusBusTripLink.Where(predicate).ToList();
            }
            return busBusTripLink;
        }

        /// <summary>
        /// No Include is applied here, so this query does not fill the navigation properties of the
        /// returned routes, unlike GetFfareasWhere.
        /// </summary>
        public List<BusRoutes> GetBusRoutes(Expression<Func<BusRoutes, bool>> predicate)
        {
            var busRoutes = new List<BusRoutes>();
            using (var db = new RetailCamControlPanelContext())
            {
                busRoutes = db.BusRoutes.Where(predicate).ToList();
            }
            return busRoutes;
        }

        /// <summary>
        /// The query applies no OrderBy, so rows come back in whatever order the database returns
        /// them; callers that need an order must sort the list.
        /// </summary>
        public List<BusSiteIdView> GetBusSiteIdViews(Expression<Func<BusSiteIdView, bool>> predicate)
        {
            var busSiteIdView = new List<BusSiteIdView>();
            using (var db = new RetailCamControlPanelContext())
            {
                busSiteIdView = db.BusSiteIdView.Where(predicate).ToList();
            }
            return busSiteIdView;
        }

        /// <summary>
        /// The whole match is loaded at once, so a narrow predicate keeps the memory and transfer
        /// cost of this read small.
        /// </summary>
        public List<BusTicketSalesDatas> GetBusTicketSalesDatas(Expression<Func<BusTicketSalesDatas, bool>> predicate)
        {
            var busTicketSalesDatas = new List<BusTicketSalesDatas>();
            using (var db = new RetailCamControlPanelContext())
            {
                busTicketSalesDatas = db.BusTicketSalesDatas.Where(predicate).ToList();
            }
            return busTicketSalesDatas;
        }

        public List<BusTripStationLinks> GetBusTripStationLinks(Expression<Func<BusTripStationLinks, bool>> predicate)
        {
            var busTripStationLinks = new List<BusTripStationLinks>();
            using (var db = new RetailCamControlPanelContext())
            {
                busTripStationLinks = db.BusTripStationLinks.Where(predicate).ToList();
            }
            return busTripStationLinks;
        }

        public List<BusTrips> GetBusTrips(Expression<Func<BusTrips, bool>> predicate)
        {
            var busTrips = new List<BusTrips>();
            using (var db = new RetailCamControlPanelContext())
            {
                busTrips = db.BusTrips.Where(predicate).ToList();
            }
            return busTrips;
        }

        /// <summary>
        /// Companies are filtered only by the predicate; no company scoping is added here, so the
        /// caller's predicate alone decides which companies come back.
        /// </summary>
        public List<Companies> GetCompaniesWhere(Expression<Func<Companies, bool>> predicate)
        {
            var companies = new List<Companies>();
            using (var db = new RetailCamControlPanelContext())
            {
                companies = db.Companies.Where(predicate).ToList();
            }
            return companies;
        }

        /// <summary>
        /// Rows read here can be edited and written back through
        /// CompanyBusPostProcessLogUpdateRange, which attaches them to a new context.
        /// </summary>
        public List<CompanyBusPostProcessLogs> GetCompanyBusPostProcessLogs(Expression<Func<CompanyBusPostProcessLogs, bool>> predicate)
        {
            var companyBusPostProcessLogs = new List<CompanyBusPostProcessLogs>();
            using (var db = new RetailCamControlPanelContext())
            {
                companyBusPostProcessLogs = db.CompanyBusPostProcessLogs.Where(predicate).ToList();
            }
            return companyBusPostProcessLogs;
        }

        /// <summary>
        /// The predicate may refer to navigation properties, which EF turns into joins in the SQL,
        /// but only rows of this table are returned.
        /// </summary>
        public List<CompanyBusPostProcesses> GetCompanyBusPostProcesses(Expression<Func<CompanyBusPostProcesses, bool>> predicate)
        {
            var companyBusPostProcesses = new List<CompanyBusPostProcesses>();
            using (var db = new RetailCamControlPanelContext())
            {
                companyBusPostProcesses = db.CompanyBusPostProcesses.Where(predicate).ToList();
            }
            return companyBusPostProcesses;
        }

        public List<CompanySettings> GetCompanySettingsWhere(Expression<Func<CompanySettings, bool>> predicate)
        {
            var companySettings = new List<CompanySettings>();
            using (var db = new RetailCamControlPanelContext())
            {
                companySettings = db.CompanySettings.Where(predicate).ToList();
            }
            return companySettings;
        }

        public List<CounterHealthChecks> GetCounterHealthChecksWhere(Expression<Func<CounterHealthChecks, bool>> predicate)
        {
            var counterHealthChecks = new List<CounterHealthChecks>();
            using (var db = new RetailCamControlPanelContext())
            {
                counterHealthChecks = db.CounterHealthChecks.Where(predicate).ToList();
            }
            return counterHealthChecks;
        }

        public List<CounterUsageConfigurations> GetCounterUsageConfigurationsWhere(Expression<Func<CounterUsageConfigurations, bool>> predicate)
        {
            var counterUsageConfigurations = new List<CounterUsageConfigurations>();
            using (var db = new RetailCamControlPanelContext())
            {
                counterUsageConfigurations = db.CounterUsageConfigurations.Where(predicate).ToList();
            }
            return counterUsageConfigurations;
        }

        /// <summary>
        /// Pairs with FfAreaMinuteOccupancyValueUpdateRange: read the minute rows here, change them
        /// in memory, then pass the same objects there to store the changes.
        /// </summary>
        public List<FfareaMinuteOccupancyValues> GetFfareaMinuteOccupancyValuesWhere(Expression<Func<FfareaMinuteOccupancyValues, bool>> predicate)
        {
            var ffareaMinuteOccupancyValues = new List<FfareaMinuteOccupancyValues>();
            using (var db = new RetailCamControlPanelContext())
            {
                ffareaMinuteOccupancyValues = db.FfareaMinuteOccupancyValues.Where(predicate).ToList();
            }
            return ffareaMinuteOccupancyValues;
        }

        public List<Ffareas> GetFfareasWhere(Expression<Func<Ffareas, bool>> predicate)
        {
            var ffareas = new List<Ffareas>();
            using (var db = new RetailCamControlPanelContext())
            {
                // Include loads each area's Branch in the same query. It has to happen before
                // ToList, because once the context is disposed the Branch could no longer be
                // loaded.
                ffareas = db.Ffareas.Include(i => i.Branch).Where(predicate).ToList();
            }
            return ffareas;
        }

        /// <summary>
        /// Pairs with FfBranchMinuteOccupancyValueUpdateRange, using the same read, edit and
        /// write-back steps as the area minute values.
        /// </summary>
        public List<FfbranchMinuteOccupancyValues> GetFfbranchMinuteOccupancyValuesWhere(Expression<Func<FfbranchMinuteOccupancyValues, bool>> predicate)
        {
            var ffbranchMinuteOccupancyValues = new List<FfbranchMinuteOccupancyValues>();
            using (var db = new RetailCamControlPanelContext())
            {
                ffbranchMinuteOccupancyValues = db.FfbranchMinuteOccupancyValues.Where(predicate).ToList();
            }
            return ffbranchMinuteOccupancyValues;
        }

        public List<FfbranchOperatingHours> GetFfbranchOperatingHoursWhere(Expression<Func<FfbranchOperatingHours, bool>> predicate)
        {
            var ffbranchOperatingHours = new List<FfbranchOperatingHours>();
            using (var db = new RetailCamControlPanelContext())
            {
                ffbranchOperatingHours = db.FfbranchOperatingHours.Where(predicate).ToList();
            }
            return ffbranchOperatingHours;
        }

        public List<FfbranchSpecialOperatingHours> GetFfbranchSpecialOperatingHoursWhere(Expression<Func<FfbranchSpecialOperatingHours, bool>> predicate)
        {
            var ffbranchSpecialOperatingHours = new List<FfbranchSpecialOperatingHours>();
            using (var db = new RetailCamControlPanelContext())
            {
                ffbranchSpecialOperatingHours = db.FfbranchSpecialOperatingHours.Where(predicate).ToList();
            }
            return ffbranchSpecialOperatingHours;
        }

        public List<Ffbranches> GetFfbranchesWhere(Expression<Func<Ffbranches, bool>> predicate)
        {
            var ffbranches = new List<Ffbranches>();
            using (var db = new RetailCamControlPanelContext())
            {
                ffbranches = db.Ffbranches.Where(predicate).ToList();
            }
            return ffbranches;
        }

        /// <summary>
        /// New definitions are stored through MetricDefinitionsAddRange.
        /// </summary>
        public List<MetricDefinitions> GetMetricDefinitionsWhere(Expression<Func<MetricDefinitions, bool>> predicate)
        {
            var metricDefinitions = new List<MetricDefinitions>();
            using (var db = new RetailCamControlPanelContext())
            {
                metricDefinitions = db.MetricDefinitions.Where(predicate).ToList();
            }
            return metricDefinitions;
        }

        /// <summary>
        /// Rows read here go back through MetricThresholdConfigurationUpdateRange; brand-new ones
        /// go through MetricThresholdConfigurationAddRange.
        /// </summary>
        public List<MetricThresholdConfigurations> GetMetricThresholdConfigurationWhere(Expression<Func<MetricThresholdConfigurations, bool>> predicate)
        {
            var metricThresholdConfigurations = new List<MetricThresholdConfigurations>();
            using (var db = new RetailCamControlPanelContext())
            {
                metricThresholdConfigurations = db.MetricThresholdConfigurations.Where(predicate).ToList();
            }
            return metricThresholdConfigurations;
        }

        public List<PublicHolidayConfigurations> GetPublicHolidayConfigurationsWhere(Expression<Func<PublicHolidayConfigurations, bool>> predicate)
        {
            var publicHolidayConfigurations = new List<PublicHolidayConfigurations>();
            using (var db = new RetailCamControlPanelContext())
            {
                publicHolidayConfigurations = db.PublicHolidayConfigurations.Where(predicate).ToList();
            }
            return publicHolidayConfigurations;
        }

        /// <summary>
        /// Reads only the link rows; no Include is applied, so any entities they reference must be
        /// fetched with their own calls.
        /// </summary>
        public List<PublicHolidayLinks> GetPublicHolidayLinksWhere(Expression<Func<PublicHolidayLinks, bool>> predicate)
        {
            var publicHolidayLinks = new List<PublicHolidayLinks>();
            using (var db = new RetailCamControlPanelContext())
            {
                publicHolidayLinks = db.PublicHolidayLinks.Where(predicate).ToList();
            }
            return publicHolidayLinks;
        }

        public List<SiteFloorplanDetails> GetSiteFloorplanDetailsWhere(Expression<Func<SiteFloorplanDetails, bool>> predicate)
        {
            var siteFloorplanDetails = new List<SiteFloorplanDetails>();
            using (var db = new RetailCamControlPanelContext())
            {
                siteFloorplanDetails = db.SiteFloorplanDetails.Where(predicate).ToList();
            }
            return siteFloorplanDetails;
        }

        public List<SiteGroupLinks> GetSiteGroupLinksWhere(Expression<Func<SiteGroupLinks, bool>> predicate)
        {
            var siteGroupLinks = new List<SiteGroupLinks>();
            using (var db = new RetailCamControlPanelContext())
            {
                siteGroupLinks = db.SiteGroupLinks.Where(predicate).ToList();
            }
            return siteGroupLinks;
        }

        public List<SiteGroups> GetSiteGroupsWhere(Expression<Func<SiteGroups, bool>> predicate)
        {
            var siteGroups = new List<SiteGroups>();
            using (var db = new RetailCamControlPanelContext())
            {
                siteGroups = db.SiteGroups.Where(predicate).ToList();
            }
            return siteGroups;
        }

        /// <summary>
        /// This is the read side of SiteHealthCheckAddRange and SiteHealthCheckUpdateRange; rows
        /// from here carry their keys, so they suit the update method.
        /// </summary>
        public List<SiteHealthChecks> GetSiteHealthCheckWhere(Expression<Func<SiteHealthChecks, bool>> predicate)
        {
            var siteHealthChecks = new List<SiteHealthChecks>();
            using (var db = new RetailCamControlPanelContext())
            {
                siteHealthChecks = db.SiteHealthChecks.Where(predicate).ToList();
            }
            return siteHealthChecks;
        }

        public List<ThresholdConfigurationView> GetThresholdConfigurationViewWhere(Expression<Func<ThresholdConfigurationView, bool>> predicate)
        {
            var thresholdConfigurationView = new List<ThresholdConfigurationView>();
            using (var db = new RetailCamControlPanelContext())
            {
                thresholdConfigurationView = db.ThresholdConfigurationView.Where(predicate).ToList();
            }
            return thresholdConfigurationView;
        }

        public List<VisitorCapacities> GetVisitorCapacitiesWhere(Expression<Func<VisitorCapacities, bool>> predicate)
        {
            var visitorCapacities = new List<VisitorCapacities>();
            using (var db = new RetailCamControlPanelContext())
            {
                visitorCapacities = db.VisitorCapacities.Where(predicate).ToList();
            }
            return visitorCapacities;
        }

        /// <summary>
        /// Every read from GetAllServerBranchViewWhere down to here follows the same open, filter,
        /// load and dispose steps, so a change to one usually belongs in all of them.
        /// </summary>
        public List<WorkWeekConfigurations> GetWorkWeekConfigurationsWhere(Expression<Func<WorkWeekConfigurations, bool>> predicate)
        {
            var workWeekConfigurations = new List<WorkWeekConfigurations>();
            using (var db = new RetailCamControlPanelContext())
            {
                workWeekConfigurations = db.WorkWeekConfigurations.Where(predicate).ToList();
            }
            return workWeekConfigurations;
        }

        /// <summary>
        /// The one row that names this server; null on an empty table.
        /// </summary>
        public ServerIdentifications GetServerIdentifications()
        {
            ServerIdentifications serverIdentifications;
            using (var db = new RetailCamControlPanelContext())
            {
                // FirstOrDefault adds no ordering, so if the table ever holds more than one row,
                // the database decides which one comes back.
                serverIdentifications = db.ServerIdentifications.FirstOrDefault();
            }
            return serverIdentifications;
        }

        /// <summary>
        /// Each write goes out in one SaveChanges call, so one failing row rejects the whole batch.
        /// UpdateRange overwrites every column, and an entity whose generated key is unset is added.
        /// </summary>
        public void CompanyBusPostProcessLogUpdateRange(List<CompanyBusPostProcessLogs> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // Two rows in the list with the same key make UpdateRange throw
                // InvalidOperationException, since one context cannot track two instances with one
                // key. That throw comes before SaveChanges, so nothing is written.
                db.CompanyBusPostProcessLogs.UpdateRange(datas);
                db.SaveChanges();
            }
        }

        public void FfAreaMinuteOccupancyValueUpdateRange(List<FfareaMinuteOccupancyValues> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // UpdateRange also starts tracking objects reachable through the rows' navigation
                // properties, so any related entities loaded on them are saved along with the
                // rows.
                db.FfareaMinuteOccupancyValues.UpdateRange(datas);
                db.SaveChanges();
            }
        }

        public void FfBranchMinuteOccupancyValueUpdateRange(List<FfbranchMinuteOccupancyValues> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // The new context knows no original values, so every mapped column is sent. A row
                // read earlier and edited here overwrites any change another caller made to it in
                // the meantime.
                db.FfbranchMinuteOccupancyValues.UpdateRange(datas);
                db.SaveChanges();
            }
        }

        public void MetricDefinitionsAddRange(List<MetricDefinitions> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // AddRange marks each row Added, and SaveChanges writes any database-generated
                // keys back into these same objects, so callers can read them afterwards.
                db.MetricDefinitions.AddRange(datas);
                // With an empty list nothing is tracked, and SaveChanges writes no rows.
                db.SaveChanges();
            }
        }

        public void MetricThresholdConfigurationAddRange(List<MetricThresholdConfigurations> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // A row whose key already exists in the table makes SaveChanges throw
                // DbUpdateException, and the batch is not stored.
                db.MetricThresholdConfigurations.AddRange(datas);
                db.SaveChanges();
            }
        }

        public void MetricThresholdConfigurationUpdateRange(List<MetricThresholdConfigurations> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // A row whose key is set but has no matching database row becomes an UPDATE that
                // affects nothing, and SaveChanges throws DbUpdateConcurrencyException; such rows
                // belong in MetricThresholdConfigurationAddRange.
                db.MetricThresholdConfigurations.UpdateRange(datas);
                db.SaveChanges();
            }
        }

        public void OccupancyDataManualLogsAddRange(List<OccupancyDataManualLogs> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // Each call inserts the whole list as new rows; passing the same objects again
                // after a successful save tries to insert them a second time.
                db.OccupancyDataManualLogs.AddRange(datas);
                db.SaveChanges();
            }
        }

        public void SiteHealthCheckAddRange(List<SiteHealthChecks> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // Rows added here get any database-generated keys filled in, so the same objects
                // can later be edited and passed to SiteHealthCheckUpdateRange.
                db.SiteHealthChecks.AddRange(datas);
                db.SaveChanges();
            }
        }

        public void SiteHealthCheckUpdateRange(List<SiteHealthChecks> datas)
        {
            using (var db = new RetailCamControlPanelContext())
            {
                // Each row's key picks the row to overwrite, and every column of that row takes
                // the value in the object, including columns the caller did not change.
                db.SiteHealthChecks.UpdateRange(datas);
                db.SaveChanges();
            }
        }
    }
}
