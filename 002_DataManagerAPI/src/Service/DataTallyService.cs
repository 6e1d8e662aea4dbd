/*
 * Recomputes one day's branch counting totals from Druid and writes them into the daily and hourly
 * branch summary tables of the control panel database, with FC01 stored as ValueIn and FC02 as
 * ValueOut. Target branches come from the payload, either listed directly or as the non-deleted
 * branches of the listed companies, and are split into two disjoint sets: branches with no area
 * grouping configuration use the site-total rows (AreaId -1), while grouped branches use the
 * summed rows of their site-entrance areas. All four Druid queries run before anything is written,
 * and most failed queries return at once. Inside one ReadCommitted transaction, stored rows for
 * the day are overwritten and missing rows are added, all marked MANUAL, and branches of company
 * 18828 are scaled by a per-branch camera factor. Errors are caught and reported in the returned
 * ResponseVM rather than thrown.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using static DataManagerAPI.Helpers.DataAggregationRuleV2Validation;
using static DataManagerAPI.Helpers.Utility;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Stateless apart from one database context, which each call of TallyCountingData uses for
    /// every read and for the final save.
    /// </summary>
    public class DataTallyService
    {
        /// <summary>
        /// Built once per service instance, so every query and write in a call goes through this
        /// same context and its change tracking.
        /// </summary>
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        /// <summary>
        /// No options are passed to the context, so the connection it opens is set up inside the
        /// context type itself.
        /// </summary>
        public DataTallyService()
        {
            this.retailCamControlPanelContext = new RetailCamControlPanelContext();
        }
        /// <summary>
        /// Returns IsSuccessful true unless an exception occurs, which puts its details in Message,
        /// or a Druid query fails while its id list is non-empty, in which case that query's own
        /// response is returned unchanged. A null Date is filled in on the caller's payload object.
        /// </summary>
        public ResponseVM TallyCountingData(TallyCountingDataPayload payload)
        {
            ResponseVM resposeResult = new ResponseVM();
            try
            {
                // Set before any work, because only the two catch blocks set it back to false; the
                // early returns hand back the Druid response instead of this object.
                resposeResult.IsSuccessful = true;
                // With no date given, the run covers the day before the current UTC time.
                if (!payload.Date.HasValue)
                {
                    payload.Date = DateTime.UtcNow.AddDays(-1);
                }

                // The window runs from the start of day returned by GetStartOfDayDateTime to
                // exactly one day later, and every query below uses it half-open: at or after the
                // start, before the end.
                var startDateTime = payload.Date.GetStartOfDayDateTime();
                var endDateTime = startDateTime.AddDays(1);

                // Only the day part goes into the Druid SQL, so __time is compared against those
                // two dates as written, whatever time startDateTime carries.
                var startDateTimeStr = startDateTime.ToString("yyyy'-'MM'-'dd");
                var endDateTimeStr = endDateTime.ToString("yyyy'-'MM'-'dd");

                var company_list = new List<Companies>();
                var targetCompanyIdList = new List<long>();
                var branch_list = new List<Ffbranches>();
                var targetBranchIdList = new List<long>();

                // When both lists are empty no branch is targeted, every Druid IN list below is
                // empty, and the transaction finds nothing to update or add.
                if (payload.BranchIdList.IsNullOrEmpty() || payload.BranchIdList.Count() == 0)
                {
                    //no specified branch, include by specified company
                    company_list = retailCamControlPanelContext
                        .Companies
                        .Where(w => w.IsDeleted == false && payload.CompanyIdList.Contains(w.Id))
                        .ToList();
                    // Ids in CompanyIdList that are deleted or unknown drop out here, so their
                    // branches are never looked up.
                    targetCompanyIdList = company_list.Select(s => s.Id).ToList();

                    branch_list = retailCamControlPanelContext
                        .Ffbranches
                        .Where(w => w.IsDeleted == false && targetCompanyIdList.Contains(w.CompanyId))
                        .ToList();
                    targetBranchIdList.AddRange(branch_list.Select(s => s.Id).ToList());
                }
                else
                {
                    // Listed branch ids are used as given, without a check that they exist or are
                    // not deleted.
                    targetBranchIdList.AddRange(payload.BranchIdList);
                }

                // Always loaded, whatever the payload holds, because scaling below applies to any
                // target branch that belongs to this company.
                var Hero_Alravel_branchid_list = retailCamControlPanelContext
                            .Ffbranches
                            .Where(w => w.CompanyId == 18828 && w.IsDeleted == false)
                            .ToList().Select(s => s.Id).ToList();

                // Cameras are not filtered by IsDeleted here, so every camera row on these
                // branches counts toward its branch's mean.
                var Hero_Alravel_Cameras = retailCamControlPanelContext
                                .Ffcameras
                                .Where(w => Hero_Alravel_branchid_list.Contains(w.BranchId))
                                .ToList();

                // Maps each branch of the hard-coded company to the mean CameraScalingFactor of
                // its cameras. A branch with no cameras gets 1, which leaves its figures unscaled.
                var Hero_Alravel_branch_scaling_factor_dict = new Dictionary<long, double>();
                Hero_Alravel_branchid_list.ForEach(thisBranchId =>
                {
                    var cmr_list = Hero_Alravel_Cameras.Where(w => w.BranchId == thisBranchId).Select(s => s.CameraScalingFactor).ToList();
                    // Example: a branch whose cameras have factors 1.2 and 1.4 gets 1.3.
                    var averageOutB = cmr_list.DefaultIfEmpty(1).Average();
                    // The dictionary holds an entry for every id in Hero_Alravel_branchid_list, so
                    // the lookups guarded by Contains below always find a key.
                    Hero_Alravel_branch_scaling_factor_dict.Add(thisBranchId, averageOutB);
                });

                // Each target branch ends in exactly one of these lists, which decides the Druid
                // query used for it.
                var branchIdList_without_areagroup = new List<long>();
                var branchIdList_with_areagroup = new List<long>();
                /**
                 * Get Area List with its grouping.
                 * 
                 * - Branch without area, or without grouping config in AREA_GROUPING_CONFIGURATIONS
                 *      Get site total counting data (area_id = -1).
                 * 
                 * - Branch with grouping config
                 *      Get "Site Entrance Area" counting data.
                 * 
                 *      IF counting data's FC01 and FC02 not exists in FFBRANCH_SUMMARY_DAILY_REPORTS/FFBRANCH_SUMMARY_HOURLY_REPORTS, insert/add into SQL table. 
                 *      ELSE update it in SQL table.
                 * 
                 */
                var allAreaOfTargetBranch = retailCamControlPanelContext
                    .Ffareas
                    .Where(w => targetBranchIdList.Contains(w.BranchId) && w.IsDeleted == false)
                    .ToList();
                // Area ids feed one grouping-configuration query for all branches, instead of one
                // query per branch.
                var allAreaIdOfTargetBranch = allAreaOfTargetBranch.Select(s => s.Id).ToList();
                var branchList_has_area = allAreaOfTargetBranch
                    .Select(s => s.BranchId)
                    .Distinct()
                    .ToList();
                // Branches with no non-deleted area, including listed ids that match no branch at
                // all, go straight to the site-total path.
                var branchList_no_area = targetBranchIdList
                    .Except(branchList_has_area)
                    .ToList();

                branchIdList_without_areagroup.AddRange(branchList_no_area);

                // A configuration is kept if a target area sits on either side of it, parent or
                // child.
                var allAreaGroupingConfigurationOfTargetBranch = retailCamControlPanelContext
                    .AreaGroupingConfigurations
                    .Where(w => allAreaIdOfTargetBranch.Contains(w.ParentAreaId) || allAreaIdOfTargetBranch.Contains(w.ChildAreaId))
                    .ToList();

                branchList_has_area.ForEach(thisBranchId =>
                {
                    var thisBranch_AreaIdList = allAreaOfTargetBranch
                        .Where(w => w.BranchId == thisBranchId && !w.IsDeleted)
                        .Select(s => s.Id)
                        .ToList();
                    // One matching configuration, on any of the branch's areas, is enough to move
                    // the branch to the entrance-area path.
                    var area_group_per_branch = allAreaGroupingConfigurationOfTargetBranch
                        .Where(w => thisBranch_AreaIdList.Contains(w.ParentAreaId) || thisBranch_AreaIdList.Contains(w.ChildAreaId))
                        .ToList()
                        ;
                    // Only branches that have areas reach this test; a branch with areas but no
                    // configuration falls back to the site-total path.
                    if (area_group_per_branch.IsNullOrEmpty() || area_group_per_branch.Count() == 0)
                    {
                        branchIdList_without_areagroup.Add(thisBranchId);
                    }
                    else
                    {
                        branchIdList_with_areagroup.Add(thisBranchId);
                    }
                });
                branchIdList_without_areagroup = branchIdList_without_areagroup.Distinct().ToList();
                branchIdList_with_areagroup = branchIdList_with_areagroup.Distinct().ToList();

                // Example: ids 5 and 9 give "5,9", placed as-is inside the IN lists of the SQL
                // below; an empty list gives "in ()".
                var branchStr_without_areagroup = string.Join(",", branchIdList_without_areagroup);
                var branchStr_with_areagroup = string.Join(",", branchIdList_with_areagroup);

                /**
                 * [druid] Handle for branchListWithoutAreaGroup
                 * To get area_id = -1, which means the site total counting data
                 * 
                 */
                ResponseVM resp_druid_queryBranchDailyData = new ResponseVM();
                // Sums FC01 and FC02 per branch and per day bucket over the site-total rows
                // (AreaId -1) with IsOperating true. In the verbatim string \"" becomes \", so
                // once the JSON body is parsed the datasource name reaches Druid as a
                // double-quoted identifier.
                var druid_sql_branchDailyData = $@"SELECT __time, BranchId, SUM(FC01) AS FC01_SUM, SUM(FC02) AS FC02_SUM  FROM \""site-area-1d-counting-data\"" WHERE IsOperating = true AND __time >= '{startDateTimeStr}' AND __time < '{endDateTimeStr}' AND AreaId = -1 AND BranchId in ({branchStr_without_areagroup}) GROUP BY __time, BranchId ORDER BY __time, BranchId";
                // The SQL goes in as the "query" string of a JSON body, so any double quote it
                // holds has to stay escaped.
                var druid_body_branchDailyData = "{\"query\":\"" + druid_sql_branchDailyData + "\"}";
                resp_druid_queryBranchDailyData = Utility.QueryDruid(druid_body_branchDailyData);
                var druidBranchDailyData = new List<SiteArea1DCountingData>();
                // With no id in its list the IN clause is empty and the query fails, which means no
                // rows. Any other failed query ends the run here, before a stored row is changed.
                if (resp_druid_queryBranchDailyData.IsSuccessful)
                {
                    // Message carries the response body; each row is read by the aliases __time,
                    // BranchId, FC01_SUM and FC02_SUM, the fields used below.
                    druidBranchDailyData = JsonConvert.DeserializeObject<List<SiteArea1DCountingData>>(resp_druid_queryBranchDailyData.Message);
                }
                else if (branchIdList_without_areagroup.Count > 0)
                {
                    return resp_druid_queryBranchDailyData;
                }

                ResponseVM resp_druid_queryBranchHourlyData = new ResponseVM();
                // Same filters and sums on the hourly datasource, giving one row per branch per
                // hour bucket in the window.
                var druid_sql_branchHourlyData = $@"SELECT __time, BranchId, SUM(FC01) AS FC01_SUM, SUM(FC02) AS FC02_SUM  FROM \""site-area-1h-counting-data\"" WHERE IsOperating = true AND __time >= '{startDateTimeStr}' AND __time < '{endDateTimeStr}' AND AreaId = -1 AND BranchId in ({branchStr_without_areagroup}) GROUP BY __time, BranchId ORDER BY __time, BranchId";
                var druid_body_branchHourlyData = "{\"query\":\"" + druid_sql_branchHourlyData + "\"}";
                resp_druid_queryBranchHourlyData = Utility.QueryDruid(druid_body_branchHourlyData);
                var druidBranchHourlyData = new List<SiteArea1HCountingData>();
                if (resp_druid_queryBranchHourlyData.IsSuccessful)
                {
                    druidBranchHourlyData = JsonConvert.DeserializeObject<List<SiteArea1HCountingData>>(resp_druid_queryBranchHourlyData.Message);
                }
                else if (branchIdList_without_areagroup.Count > 0)
                {
                    return resp_druid_queryBranchHourlyData;
                }

                /**
                 * [druid] Handle for branchListWithAreaGroup
                 * To get the Site Entrance Area counting data
                 * 
                 */
                var allareaIdListOfSpecifiedBranch = retailCamControlPanelContext
                    .Ffareas
                    .Where(w => branchIdList_with_areagroup.Contains(w.BranchId) && w.AreaType == (long)EnumItem.AreaType.SiteEntrance && w.IsDeleted == false)
                    .Select(s => s.Id)
                    .ToList();

                var areaStr_with_areagroup = string.Join(",", allareaIdListOfSpecifiedBranch);

                ResponseVM resp_druid_queryEntranceAreaDailyData = new ResponseVM();
                // Every entrance area of a branch adds into one sum per day; example: two
                // entrances counting 120 and 80 in give FC01_SUM 200.
                var druid_sql_entranceAreadailyData = $@"SELECT __time, BranchId, SUM(FC01) AS FC01_SUM, SUM(FC02) AS FC02_SUM  FROM \""site-area-1d-counting-data\"" WHERE IsOperating = true AND __time >= '{startDateTimeStr}' AND __time < '{endDateTimeStr}' AND AreaId in ({areaStr_with_areagroup}) AND BranchId in ({branchStr_with_areagroup}) GROUP BY __time, BranchId ORDER BY __time, BranchId";
                var druid_body_entranceAreadailyData = "{\"query\":\"" + druid_sql_entranceAreadailyData + "\"}";
                resp_druid_queryEntranceAreaDailyData = Utility.QueryDruid(druid_body_entranceAreadailyData);
                var siteEntranceArea_druidBranchDailyData = new List<SiteArea1DCountingData>();
                if (resp_druid_queryEntranceAreaDailyData.IsSuccessful)
                {
                    siteEntranceArea_druidBranchDailyData = JsonConvert.DeserializeObject<List<SiteArea1DCountingData>>(resp_druid_queryEntranceAreaDailyData.Message);
                }
                else if (allareaIdListOfSpecifiedBranch.Count > 0)
                {
                    return resp_druid_queryEntranceAreaDailyData;
                }

                ResponseVM resp_druid_queryEntranceAreaHourlyData = new ResponseVM();
                // Hourly counterpart of the entrance-area query, one row per branch per hour
                // bucket.
                var druid_sql_entranceAreaHourlyData = $@"SELECT __time, BranchId, SUM(FC01) AS FC01_SUM, SUM(FC02) AS FC02_SUM  FROM \""site-area-1h-counting-data\"" WHERE IsOperating = true AND __time >= '{startDateTimeStr}' AND __time < '{endDateTimeStr}' AND AreaId in ({areaStr_with_areagroup}) AND BranchId in ({branchStr_with_areagroup}) GROUP BY __time, BranchId ORDER BY __time, BranchId";
                var druid_body_entranceAreaHourlyData = "{\"query\":\"" + druid_sql_entranceAreaHourlyData + "\"}";
                resp_druid_queryEntranceAreaHourlyData = Utility.QueryDruid(druid_body_entranceAreaHourlyData);
                var siteEntranceArea_druidBranchHourlyData = new List<SiteArea1HCountingData>();
                if (resp_druid_queryEntranceAreaHourlyData.IsSuccessful)
                {
                    siteEntranceArea_druidBranchHourlyData = JsonConvert.DeserializeObject<List<SiteArea1HCountingData>>(resp_druid_queryEntranceAreaHourlyData.Message);
                }
                else if (allareaIdListOfSpecifiedBranch.Count > 0)
                {
                    return resp_druid_queryEntranceAreaHourlyData;
                }

                // Every Druid result is already in memory, so nothing inside this scope calls
                // Druid. Complete is reached only after the save succeeds; otherwise the scope is
                // disposed uncompleted and the transaction rolls back.
                using (var transactionScope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, new System.Transactions.TransactionOptions
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                }))
                {
                    try
                    {
                        /**
                         * Branch without AreaGroupConfiguration
                         * 
                         */
                        var SQLBranchDailyData = retailCamControlPanelContext.FfbranchSummaryDailyReports
                            .Where(w =>
                                w.Date >= startDateTime.ConvertToTimestamp()
                                && w.Date < endDateTime.ConvertToTimestamp()
                                && branchIdList_without_areagroup.Contains(w.BranchId)
                            )
                            .OrderBy(o => o.Date).ThenBy(t => t.BranchId)
                            .ToList();

                        // Hourly rows are compared on ValueDateTime directly as a DateTime.
                        var SQLBranchHourlyData = retailCamControlPanelContext.FfbranchSummaryHourlyReports
                            .Where(w =>
                                w.ValueDateTime >= startDateTime
                                && w.ValueDateTime < endDateTime
                                && branchIdList_without_areagroup.Contains(w.BranchId)
                            )
                            .OrderBy(o => o.ValueDateTime).ThenBy(t => t.BranchId)
                            .ToList();

                        // Runs before the hourly values are overwritten further down, so
                        // ValueIn2/ValueOut2 keep each row's figures from before this run; daily
                        // rows get no such copy.
                        SQLBranchHourlyData.ForEach(f =>
                        {
                            // Swap / copy
                            f.ValueIn2 = f.ValueIn;
                            f.ValueOut2 = f.ValueOut;
                        });

                        var targetInsert_SQLBranchDailyData = new List<FfbranchSummaryDailyReports>();
                        var targetInsert_SQLBranchHourlyData = new List<FfbranchSummaryHourlyReports>();

                        // Existing daily rows are overwritten with the analytics totals for the
                        // same branch and day. A row with no match is set to 0 rather than left
                        // unchanged.
                        SQLBranchDailyData.ForEach(f =>
                        {
                            // A row matches a Druid row only when BranchId is equal and the
                            // converted Date equals __time exactly; example: branch 7 with
                            // FC01_SUM 350 for that day gets ValueIn 350.
                            f.ValueIn = druidBranchDailyData
                                    .Where(w => w.BranchId == f.BranchId && w.__time == f.Date.ConvertToDateTime())
                                    .FirstOrDefault()
                                    .IsNullOrEmpty()
                                    ? 0
                                    : druidBranchDailyData
                                        .Where(w => w.BranchId == f.BranchId && w.__time == f.Date.ConvertToDateTime())
                                        .First()
                                        .FC01_SUM
                                        ;
                            f.ValueOut = druidBranchDailyData
                                    .Where(w => w.BranchId == f.BranchId && w.__time == f.Date.ConvertToDateTime())
                                    .FirstOrDefault()
                                    .IsNullOrEmpty()
                                    ? 0
                                    : druidBranchDailyData
                                        .Where(w => w.BranchId == f.BranchId && w.__time == f.Date.ConvertToDateTime())
                                        .First()
                                        .FC02_SUM
                                        ;
                            // Every row touched by this run, updated or inserted, carries the
                            // MANUAL status.
                            f.AggregationStatus = (long)BrancSummaryAggregationStatusEnum.MANUAL;
                            // Scaling comes after the Druid value is set, so for these branches
                            // only the scaled figure is stored. Example: ValueIn 101 with factor
                            // 1.25 gives 126.25, rounded up to 127; factor 1 leaves it at 101.
                            if (Hero_Alravel_branchid_list.Contains(f.BranchId))
                            {
                                var scal_factor = Hero_Alravel_branch_scaling_factor_dict[f.BranchId];
                                f.ValueIn = (int)Math.Ceiling(f.ValueIn * scal_factor);
                                f.ValueOut = (int)Math.Ceiling(f.ValueOut * scal_factor);
                            }

                        });

                        // Druid rows with no stored row for the same branch and day become new
                        // rows, so a day missing in SQL is added rather than skipped.
                        targetInsert_SQLBranchDailyData = druidBranchDailyData
                            .Where(w => !SQLBranchDailyData.AsEnumerable().Any(y => y.Date.ConvertToDateTime() == w.__time && y.BranchId == w.BranchId))
                            .Select(s => new FfbranchSummaryDailyReports()
                            {
                                BranchId = s.BranchId
                                ,
                                Date = s.__time.Value.ConvertToTimestamp()
                                ,
                                ValueIn = s.FC01_SUM
                                ,
                                ValueOut = s.FC02_SUM
                                ,
                                AggregationStatus = (long)BrancSummaryAggregationStatusEnum.MANUAL
                            })
                            .ToList();

                        // New rows are built from raw Druid sums, so they need the same scaling
                        // pass as the updated rows.
                        targetInsert_SQLBranchDailyData.ForEach(f =>
                        {
                            if (Hero_Alravel_branchid_list.Contains(f.BranchId))
                            {
                                var scal_factor = Hero_Alravel_branch_scaling_factor_dict[f.BranchId];
                                f.ValueIn = (int)Math.Ceiling(f.ValueIn * scal_factor);
                                f.ValueOut = (int)Math.Ceiling(f.ValueOut * scal_factor);
                            }
                        });

                        // Hourly rows match on branch and on ValueDateTime equal to __time; an
                        // hour with no Druid row is set to 0.
                        SQLBranchHourlyData.ForEach(f =>
                        {
                            f.ValueIn = druidBranchHourlyData
                                        .Where(w => w.BranchId == f.BranchId && w.__time == f.ValueDateTime)
                                        .FirstOrDefault()
                                        .IsNullOrEmpty()
                                        ? 0
                                        : druidBranchHourlyData
                                            .Where(w => w.BranchId == f.BranchId && w.__time == f.ValueDateTime)
                                            .First()
                                            .FC01_SUM;
                            f.ValueOut = druidBranchHourlyData
                                        .Where(w => w.BranchId == f.BranchId && w.__time == f.ValueDateTime)
                                        .FirstOrDefault()
                                        .IsNullOrEmpty()
                                        ? 0
                                        : druidBranchHourlyData
                                            .Where(w => w.BranchId == f.BranchId && w.__time == f.ValueDateTime)
                                            .First()
                                            .FC02_SUM;
                            f.AggregationStatus = (long)BrancSummaryAggregationStatusEnum.MANUAL;
                            if (Hero_Alravel_branchid_list.Contains(f.BranchId))
                            {
                                var scal_factor = Hero_Alravel_branch_scaling_factor_dict[f.BranchId];
                                f.ValueIn = (int)Math.Ceiling(f.ValueIn * scal_factor);
                                f.ValueOut = (int)Math.Ceiling(f.ValueOut * scal_factor);
                            }

                        });

                        // Any hour bucket Druid returned that has no stored row is added as a new
                        // hourly row.
                        targetInsert_SQLBranchHourlyData = druidBranchHourlyData
                            .Where(w => !SQLBranchHourlyData.AsEnumerable().Any(y => y.ValueDateTime == w.__time && y.BranchId == w.BranchId))
                            .Select(s => new FfbranchSummaryHourlyReports()
                            {
                                BranchId = s.BranchId
                                ,
                                ValueDateTime = s.__time.Value
                                ,
                                ValueIn = s.FC01_SUM
                                ,
                                ValueOut = s.FC02_SUM
                                ,
                                AggregationStatus = (long)BrancSummaryAggregationStatusEnum.MANUAL
                            })
                            .ToList()
                            ;

                        targetInsert_SQLBranchHourlyData.ForEach(f =>
                        {
                            if (Hero_Alravel_branchid_list.Contains(f.BranchId))
                            {
                                var scal_factor = Hero_Alravel_branch_scaling_factor_dict[f.BranchId];
                                f.ValueIn = (int)Math.Ceiling(f.ValueIn * scal_factor);
                                f.ValueOut = (int)Math.Ceiling(f.ValueOut * scal_factor);
                            }
                        });



                        /**
                        * Branch with AreaGroupConfiguration
                        * 
                        */
                        var siteEntranceArea_SQLBranchDailyData = retailCamControlPanelContext.FfbranchSummaryDailyReports
                            .Where(w =>
                                w.Date >= startDateTime.ConvertToTimestamp()
                                && w.Date < endDateTime.ConvertToTimestamp()
                                && branchIdList_with_areagroup.Contains(w.BranchId)
                            )
                            .OrderBy(o => o.Date).ThenBy(t => t.BranchId)
                            .ToList();

                        // Same hourly window as above, limited to grouped branches.
                        var siteEntranceArea_SQLBranchHourlyData = retailCamControlPanelContext.FfbranchSummaryHourlyReports
                            .Where(w =>
                                w.ValueDateTime >= startDateTime
                                && w.ValueDateTime < endDateTime
                                && branchIdList_with_areagroup.Contains(w.BranchId)
                            )
                            .OrderBy(o => o.ValueDateTime).ThenBy(t => t.BranchId)
                            .ToList();

                        // Must run before the entrance-area values overwrite ValueIn and ValueOut
                        // below.
                        siteEntranceArea_SQLBranchHourlyData.ForEach(f =>
                        {
                            // Swap / copy
                            f.ValueIn2 = f.ValueIn;
                            f.ValueOut2 = f.ValueOut;
                        });

                        var siteEntranceArea_targetInsert_SQLBranchDailyData = new List<FfbranchSummaryDailyReports>();
                        var siteEntranceArea_targetInsert_SQLBranchHourlyData = new List<FfbranchSummaryHourlyReports>();

                        // Same overwrite as the ungrouped daily rows, but from the entrance-area
                        // sums; unmatched rows become 0.
                        siteEntranceArea_SQLBranchDailyData.ForEach(f =>
                        {
                            f.ValueIn = siteEntranceArea_druidBranchDailyData
                                            .Where(w => w.BranchId == f.BranchId && w.__time == f.Date.ConvertToDateTime())
                                            .FirstOrDefault()
                                            .IsNullOrEmpty()
                                            ? 0
                                            : siteEntranceArea_druidBranchDailyData
                                                .Where(w => w.BranchId == f.BranchId && w.__time == f.Date.ConvertToDateTime())
                                                .First()
                                                .FC01_SUM;
                            f.ValueOut = siteEntranceArea_druidBranchDailyData
                                        .Where(w => w.BranchId == f.BranchId && w.__time == f.Date.ConvertToDateTime())
                                        .FirstOrDefault()
                                        .IsNullOrEmpty()
                                        ? 0
                                        : siteEntranceArea_druidBranchDailyData
                                            .Where(w => w.BranchId == f.BranchId && w.__time == f.Date.ConvertToDateTime())
                                            .First()
                                            .FC02_SUM;
                            f.AggregationStatus = (long)BrancSummaryAggregationStatusEnum.MANUAL;
                            if (Hero_Alravel_branchid_list.Contains(f.BranchId))
                            {
                                var scal_factor = Hero_Alravel_branch_scaling_factor_dict[f.BranchId];
                                f.ValueIn = (int)Math.Ceiling(f.ValueIn * scal_factor);
                                f.ValueOut = (int)Math.Ceiling(f.ValueOut * scal_factor);
                            }

                        });

                        // Entrance-area days with no stored row become new daily rows.
                        siteEntranceArea_targetInsert_SQLBranchDailyData = siteEntranceArea_druidBranchDailyData
                            .Where(w => !siteEntranceArea_SQLBranchDailyData.AsEnumerable().Any(y => y.Date.ConvertToDateTime() == w.__time && y.BranchId == w.BranchId))
                            .Select(s => new FfbranchSummaryDailyReports()
                            {
                                BranchId = s.BranchId
                                ,
                                Date = s.__time.Value.ConvertToTimestamp()
                                ,
                                ValueIn = s.FC01_SUM
                                ,
                                ValueOut = s.FC02_SUM
                                ,
                                AggregationStatus = (long)BrancSummaryAggregationStatusEnum.MANUAL
                            })
                            .ToList();

                        // Scaling is applied to new rows here the same way as to the updated ones.
                        siteEntranceArea_targetInsert_SQLBranchDailyData.ForEach(f =>
                        {
                            if (Hero_Alravel_branchid_list.Contains(f.BranchId))
                            {
                                var scal_factor = Hero_Alravel_branch_scaling_factor_dict[f.BranchId];
                                f.ValueIn = (int)Math.Ceiling(f.ValueIn * scal_factor);
                                f.ValueOut = (int)Math.Ceiling(f.ValueOut * scal_factor);
                            }
                        });

                        // Entrance-area hourly values replace the stored ones, with 0 for any hour
                        // Druid did not return.
                        siteEntranceArea_SQLBranchHourlyData.ForEach(f =>
                        {
                            f.ValueIn = siteEntranceArea_druidBranchHourlyData
                                        .Where(w => w.BranchId == f.BranchId && w.__time == f.ValueDateTime)
                                        .FirstOrDefault()
                                        .IsNullOrEmpty()
                                        ? 0
                                        : siteEntranceArea_druidBranchHourlyData
                                            .Where(w => w.BranchId == f.BranchId && w.__time == f.ValueDateTime)
                                            .First()
                                            .FC01_SUM;
                            f.ValueOut = siteEntranceArea_druidBranchHourlyData
                                        .Where(w => w.BranchId == f.BranchId && w.__time == f.ValueDateTime)
                                        .FirstOrDefault()
                                        .IsNullOrEmpty()
                                        ? 0
                                        : siteEntranceArea_druidBranchHourlyData
                                            .Where(w => w.BranchId == f.BranchId && w.__time == f.ValueDateTime)
                                            .First()
                                            .FC02_SUM
                                            ;
                            f.AggregationStatus = (long)BrancSummaryAggregationStatusEnum.MANUAL;

                            // Same rounding-up scale as every other row set.
                            if (Hero_Alravel_branchid_list.Contains(f.BranchId))
                            {
                                var scal_factor = Hero_Alravel_branch_scaling_factor_dict[f.BranchId];
                                f.ValueIn = (int)Math.Ceiling(f.ValueIn * scal_factor);
                                f.ValueOut = (int)Math.Ceiling(f.ValueOut * scal_factor);
                            }
                        });


                        // Entrance-area hours with no stored row become new hourly rows.
                        siteEntranceArea_targetInsert_SQLBranchHourlyData = siteEntranceArea_druidBranchHourlyData
                            .Where(w => !siteEntranceArea_SQLBranchHourlyData.AsEnumerable().Any(y => y.ValueDateTime == w.__time && y.BranchId == w.BranchId))
                            .Select(s => new FfbranchSummaryHourlyReports()
                            {
                                BranchId = s.BranchId
                                ,
                                ValueDateTime = s.__time.Value
                                ,
                                ValueIn = s.FC01_SUM
                                ,
                                ValueOut = s.FC02_SUM
                                ,
                                AggregationStatus = (long)BrancSummaryAggregationStatusEnum.MANUAL
                            })
                            .ToList()
                            ;

                        // Scales the new entrance-area hourly rows before they are queued.
                        siteEntranceArea_targetInsert_SQLBranchHourlyData.ForEach(f =>
                        {
                            if (Hero_Alravel_branchid_list.Contains(f.BranchId))
                            {
                                var scal_factor = Hero_Alravel_branch_scaling_factor_dict[f.BranchId];
                                f.ValueIn = (int)Math.Ceiling(f.ValueIn * scal_factor);
                                f.ValueOut = (int)Math.Ceiling(f.ValueOut * scal_factor);
                            }
                        });

                        // UpdateRange marks every loaded row as modified, so all of them are
                        // written, including those whose values did not change.
                        retailCamControlPanelContext.FfbranchSummaryDailyReports.UpdateRange(SQLBranchDailyData);
                        retailCamControlPanelContext.FfbranchSummaryHourlyReports.UpdateRange(SQLBranchHourlyData);
                        retailCamControlPanelContext.FfbranchSummaryDailyReports.AddRange(targetInsert_SQLBranchDailyData);
                        retailCamControlPanelContext.FfbranchSummaryHourlyReports.AddRange(targetInsert_SQLBranchHourlyData);

                        // Grouped branch rows are queued on the same context, so the single save
                        // below writes both sections together.
                        retailCamControlPanelContext.FfbranchSummaryDailyReports.UpdateRange(siteEntranceArea_SQLBranchDailyData);
                        retailCamControlPanelContext.FfbranchSummaryHourlyReports.UpdateRange(siteEntranceArea_SQLBranchHourlyData);
                        retailCamControlPanelContext.FfbranchSummaryDailyReports.AddRange(siteEntranceArea_targetInsert_SQLBranchDailyData);
                        retailCamControlPanelContext.FfbranchSummaryHourlyReports.AddRange(siteEntranceArea_targetInsert_SQLBranchHourlyData);

                        // Writes every queued update and insert; Complete runs only once this
                        // returns.
                        retailCamControlPanelContext.BulkSaveChanges();
                        transactionScope.Complete();
                    }
                    catch (Exception ex)
                    {
                        // Leaving without Complete rolls back every write of this run, and the
                        // error details are returned instead of thrown.
                        transactionScope.Dispose();
                        resposeResult.IsSuccessful = false;
                        resposeResult.Message = ex.GetExceptionDetails()!;
                    }
                }

            }
            catch (Exception ex)
            {
                // Covers failures outside the transaction, such as a database read before it, a
                // Druid call that throws or a response that cannot be deserialized.
                resposeResult.IsSuccessful = false;
                resposeResult.Message = ex.GetExceptionDetails()!;
            }

            // Apart from the four early Druid returns, success and every caught failure come back
            // through this one object.
            return resposeResult;
        }

    }

}
