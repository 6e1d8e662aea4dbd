using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Models;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json.Linq;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// The constructor, the fields and the members that the callers of DataRetrieverService use and that no other part
    /// holds: the PL-count selection of branches, areas and their minute occupancy within operating hours, the ids to
    /// analyse for a metric, and the reading of the Pinot puller's output.
    /// </summary>
    public partial class DataRetrieverService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;
        private readonly QueryDataService queryDataService;
        private readonly MinIOService minIOService = new MinIOService();
        private FensaTix.Service.SiteService _siteService;

        /// <summary>
        /// The Druid data type DataRetrieverMain gathers (DruidDataTypeEnum; BusData the bus counting rows).
        /// </summary>
        public int DruidDataType { get; set; }

        /// <summary>
        /// Created on first access and reused for the lifetime of this instance.
        /// </summary>
        public FensaTix.Service.SiteService SiteService
        {
            get
            {
                if (_siteService == null) _siteService = new FensaTix.Service.SiteService();
                return _siteService;
            }
        }

        public DataRetrieverService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
            this.queryDataService = new QueryDataService(retailCamControlPanelContext);
        }

        /// <summary>
        /// The branches whose minute occupancy is to get PL counts: the given branch, else the branches with values on
        /// the selected date, else those with values not yet PL-counted. Deleted branches and branches without a usable
        /// timezone ("tmz") are left out.
        /// </summary>
        public List<Ffbranches> getPLCountBranches(long branchId, DateTime? selectedDateTime)
        {
            List<long> bids;
            if (branchId != 0)
            {
                bids = new List<long> { branchId };
            }
            else if (selectedDateTime != null)
            {
                var start = selectedDateTime.Value.Date;
                var end = start.AddDays(1);
                bids = queryDataService.GetFfbranchMinuteOccupancyValuesWhere(w => w.ValueDateTime >= start && w.ValueDateTime < end)
                    .Select(s => s.BranchId).Distinct().ToList();
            }
            else
            {
                bids = queryDataService.GetFfbranchMinuteOccupancyValuesWhere(w => w.PlcountOccupancy == 0)
                    .Select(s => s.BranchId).Distinct().ToList();
            }
            return queryDataService.GetFfbranchesWhere(w => bids.Contains(w.Id) && w.IsDeleted == false && !w.Timezone.Contains("tmz"));
        }

        /// <summary>
        /// The minute occupancy of the branches: of the selected day up to its end, else from the start of the earliest
        /// last-hour day to the latest last hour.
        /// </summary>
        public List<FfbranchMinuteOccupancyValues> getPLCountAllMinuteOccupancy(List<long> bids, DateTime? selectedDateTime, DateTime selectedEndTime, Dictionary<long, DateTime> branchLastHourDate)
        {
            if (selectedDateTime != null)
            {
                return queryDataService.GetFfbranchMinuteOccupancyValuesWhere(w => bids.Contains(w.BranchId) && w.ValueDateTime >= selectedDateTime && w.ValueDateTime <= selectedEndTime);
            }
            if (branchLastHourDate.Count == 0)
            {
                return new List<FfbranchMinuteOccupancyValues>();
            }
            var from = branchLastHourDate.Values.Min().Date;
            var to = branchLastHourDate.Values.Max();
            return queryDataService.GetFfbranchMinuteOccupancyValuesWhere(w => bids.Contains(w.BranchId) && w.ValueDateTime >= from && w.ValueDateTime <= to);
        }

        /// <summary>
        /// The values of each branch on the day of its last hour (up to it) that fall within one of its operating hours
        /// of that day, in time order.
        /// </summary>
        public List<FfbranchMinuteOccupancyValues> filterPLCountInOperatingHour(List<Ffbranches> branches, Dictionary<long, List<FfbranchOperatingHours>> branchOperatingHourList, List<FfbranchMinuteOccupancyValues> data, Dictionary<long, DateTime> branchLastHourDate)
        {
            var result = new List<FfbranchMinuteOccupancyValues>();
            branches.ForEach(branch =>
            {
                if (!branchOperatingHourList.ContainsKey(branch.Id) || !branchLastHourDate.ContainsKey(branch.Id))
                {
                    return;
                }
                var lastHour = branchLastHourDate[branch.Id];
                result.AddRange(data.Where(w => w.BranchId == branch.Id && w.ValueDateTime.Date == lastHour.Date && w.ValueDateTime <= lastHour
                        && branchOperatingHourList[branch.Id].Any(oh => IsInOperatingHour(w.ValueDateTime, oh)))
                    .OrderBy(o => o.ValueDateTime));
            });
            return result;
        }

        /// <summary>
        /// The areas whose minute occupancy is to get PL counts: the given area, else the areas with values on the
        /// selected date, else those with values not yet PL-counted. Deleted areas are left out.
        /// </summary>
        public List<Ffareas> getPLCountAreas(long areaId, DateTime? selectedDateTime)
        {
            List<long> aids;
            if (areaId != 0)
            {
                aids = new List<long> { areaId };
            }
            else if (selectedDateTime != null)
            {
                var start = selectedDateTime.Value.Date;
                var end = start.AddDays(1);
                aids = queryDataService.GetFfareaMinuteOccupancyValuesWhere(w => w.ValueDateTime >= start && w.ValueDateTime < end)
                    .Select(s => s.AreaId).Distinct().ToList();
            }
            else
            {
                aids = queryDataService.GetFfareaMinuteOccupancyValuesWhere(w => w.PlcountOccupancy == 0)
                    .Select(s => s.AreaId).Distinct().ToList();
            }
            return queryDataService.GetFfareasWhere(w => aids.Contains(w.Id) && w.IsDeleted == false);
        }

        /// <summary>
        /// The minute occupancy of the areas, over the same window as getPLCountAllMinuteOccupancy.
        /// </summary>
        public List<FfareaMinuteOccupancyValues> getAreaPLCountAllMinuteOccupancy(List<long> aids, DateTime? selectedDateTime, DateTime selectedEndTime, Dictionary<long, DateTime> areaLastHourDate)
        {
            if (selectedDateTime != null)
            {
                return queryDataService.GetFfareaMinuteOccupancyValuesWhere(w => aids.Contains(w.AreaId) && w.ValueDateTime >= selectedDateTime && w.ValueDateTime <= selectedEndTime);
            }
            if (areaLastHourDate.Count == 0)
            {
                return new List<FfareaMinuteOccupancyValues>();
            }
            var from = areaLastHourDate.Values.Min().Date;
            var to = areaLastHourDate.Values.Max();
            return queryDataService.GetFfareaMinuteOccupancyValuesWhere(w => aids.Contains(w.AreaId) && w.ValueDateTime >= from && w.ValueDateTime <= to);
        }

        /// <summary>
        /// The values of each area on the day of its last hour (up to it) within the operating hours of its branch.
        /// </summary>
        public List<FfareaMinuteOccupancyValues> filterAreaPLCountInOperatingHour(List<Ffareas> areas, Dictionary<long, List<FfbranchOperatingHours>> areaOperatingHourList, List<FfareaMinuteOccupancyValues> data, Dictionary<long, DateTime> areaLastHourDate)
        {
            var result = new List<FfareaMinuteOccupancyValues>();
            areas.ForEach(area =>
            {
                if (!areaOperatingHourList.ContainsKey(area.Id) || !areaLastHourDate.ContainsKey(area.Id))
                {
                    return;
                }
                var lastHour = areaLastHourDate[area.Id];
                result.AddRange(data.Where(w => w.AreaId == area.Id && w.ValueDateTime.Date == lastHour.Date && w.ValueDateTime <= lastHour
                        && areaOperatingHourList[area.Id].Any(oh => IsInOperatingHour(w.ValueDateTime, oh)))
                    .OrderBy(o => o.ValueDateTime));
            });
            return result;
        }

        /// <summary>
        /// Whether the minute falls within the operating hour: from its start; up to its end, which is left out when it
        /// is a full hour (09:00-21:00 takes 09:00 to 20:59) and taken in otherwise (09:30-18:45 takes 18:45). An end
        /// before the start runs past midnight.
        /// </summary>
        private static bool IsInOperatingHour(DateTime value, FfbranchOperatingHours operatingHour)
        {
            var minute = value.Hour * 60 + value.Minute;
            var start = operatingHour.StartTime.Hour * 60 + operatingHour.StartTime.Minute;
            var end = operatingHour.EndTime.Hour * 60 + operatingHour.EndTime.Minute;
            bool beforeEnd = operatingHour.EndTime.Minute == 0 ? minute < end : minute <= end;
            return end > start ? minute >= start && beforeEnd : minute >= start || beforeEnd;
        }

        /// <summary>
        /// The ids of the branches (or areas) that have minute occupancy between the two times, for the occupancy metrics
        /// the health check analyses.
        /// </summary>
        public List<long> getRetrievalIdList(MetricCode metricCode, DataRetrievalLevel type, DateTime startDateTime, DateTime endDateTime)
        {
            switch (type)
            {
                case DataRetrievalLevel.Area:
                    return queryDataService.GetFfareaMinuteOccupancyValuesWhere(w => w.ValueDateTime >= startDateTime && w.ValueDateTime <= endDateTime)
                        .Select(s => s.AreaId).Distinct().ToList();
                case DataRetrievalLevel.Branch:
                    return queryDataService.GetFfbranchMinuteOccupancyValuesWhere(w => w.ValueDateTime >= startDateTime && w.ValueDateTime <= endDateTime)
                        .Select(s => s.BranchId).Distinct().ToList();
                default:
                    return new List<long>();
            }
        }

        /// <summary>
        /// Turns the rows the Pinot puller wrote (TypeId, ValueDateTime and a column named after the metric code) into
        /// data objects of the metric, each time cut to the interval asked for, with the metric's thresholds of the
        /// scope (defaults 50 and 100), and fills the slots of the first id that have no row with 0.
        /// </summary>
        public List<DataRetrieverDataObject> processPinotOutput(int type, string typeId, DataRetrieverTypeVM dataToObtain, List<object> data)
        {
            var result = new List<DataRetrieverDataObject>();
            var ids = typeId.Split(',').Where(w => w.IsNotNullOrEmpty()).ToList();
            var idToName = new Dictionary<string, string>();
            var branches = getBranches(type, ids);
            if (type == (int)DataRetrievalLevel.Branch)
            {
                branches.ForEach(b => idToName[b.Id.ToString()] = b.BranchName);
            }
            else if (type == (int)DataRetrievalLevel.Area)
            {
                queryDataService.GetFfareasWhere(w => ids.Contains(w.Id.ToString())).ForEach(a => idToName[a.Id.ToString()] = a.Name);
            }
            long companyId = branches.Select(s => s.CompanyId).FirstOrDefault();
            var thresholds = ids.ToDictionary(id => id, id => new
            {
                T1 = (int)getThreshold(dataToObtain.MetricCode, companyId, type, id, 1, 50),
                T2 = (int)getThreshold(dataToObtain.MetricCode, companyId, type, id, 2, 100)
            });

            foreach (var row in (data ?? new List<object>()).Select(s => JObject.FromObject(s)))
            {
                string id = row["TypeId"]?.ToString().ToLower();
                var value = row[dataToObtain.MetricCode];
                if (id == null || value == null || row["ValueDateTime"] == null)
                {
                    continue;
                }
                var dataObject = ProcessToDataObject(id, dataToObtain.MetricCode,
                    ProcessDateTimeToIntervalDateTime(dataToObtain, row["ValueDateTime"].ToObject<DateTime>()), value.ToObject<double>(),
                    thresholds.ContainsKey(id) ? thresholds[id].T1 : 50, thresholds.ContainsKey(id) ? thresholds[id].T2 : 100);
                dataObject.Name = idToName.ContainsKey(id) ? idToName[id] : "";
                result.Add(dataObject);
            }

            result = result.GroupBy(g => new { g.ID, g.ValueDateTime })
                .Select(s => { var first = s.First(); first.Value = s.Sum(x => (double)x.Value); return first; })
                .ToList();

            if (ids.Count > 0)
            {
                dataToObtain.IDs = ids;
                result = FillEmptyData(result, dataToObtain, idToName, 0d).ToList();
                result.Where(w => w.PropertyName == null).ToList().ForEach(f => f.PropertyName = dataToObtain.MetricCode);
            }
            return result;
        }
    }
}
