using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// The fields and members that the CrossApiRetrieval, PRMetricData and HelperScopes parts read and no other part
    /// holds: the cross-API request GetData works on, the control panel context, the occupancy and heat map of a widget
    /// query, the issue of a device.
    /// </summary>
    public partial class DataRetrieverService
    {
        /// <summary>
        /// The widget request GetData (.6) works on; its caller sets it, with the token and the other server's guid.
        /// </summary>
        public DataObjectInputVM DataInput { get; set; }

        /// <summary>
        /// The caller's decrypted access token (GetData computes PR01 only for the superadmin role).
        /// </summary>
        public AccessToken DecryptedAccessToken { get; set; }

        /// <summary>
        /// The guid of the server whose rows GetData leaves out.
        /// </summary>
        public string otherServerGuid { get; set; }

        /// <summary>
        /// The control panel context .5 reads operating hours from: this service's context.
        /// </summary>
        private RetailCamControlPanelContext _control_context => retailCamControlPanelContext;

        /// <summary>
        /// The service .5 calls getHeatmapPerson on: this one.
        /// </summary>
        private DataRetrieverService _DataRetrieverService => this;

        private sealed partial class OutputDataScope
        {
            /// <summary>
            /// The widget answer the Apply methods fill.
            /// </summary>
            public DataObjectOutputVM thisObject;
        }

        /// <summary>
        /// The timezone of each given branch that is not deleted (branch id -> Timezone).
        /// </summary>
        public Dictionary<long, string> GetBranchWiseTimezone(List<long> branchIds)
        {
            return queryDataService.GetFfbranchesWhere(w => branchIds.Contains(w.Id) && w.IsDeleted == false).ToDictionary(k => k.Id, v => v.Timezone);
        }

        /// <summary>
        /// The minute occupancy of the areas a widget query selects, in [Start, End] of its window: one row per area and
        /// minute, with the occupancy in SO01. Type Area selects the areas by id (TypeId) or code (TypeCode), Branch the
        /// areas of those branches (id or BranchCode), Company the areas of the company's branches. Deleted areas and
        /// branches are left out; the branches here are this server's own, so otherServerGuid leaves none out.
        /// </summary>
        public List<OutputData> getOccupancyDataCrossApi(DataObjectInputVM DataInput, AccessToken DecryptedAccessToken, string otherServerGuid)
        {
            var query = DataInput.Query;
            var typeIds = query.TypeId ?? new List<long>();
            var typeCodes = query.TypeCode ?? new List<string>();
            List<Ffbranches> branches;
            List<Ffareas> areas;
            switch (query.Type)
            {
                case DataRetrievalLevel.Area:
                    areas = queryDataService.GetFfareasWhere(w => (typeIds.Contains(w.Id) || typeCodes.Contains(w.AreaCode)) && w.IsDeleted == false);
                    var areaBranchIds = areas.Select(s => s.BranchId).Distinct().ToList();
                    branches = queryDataService.GetFfbranchesWhere(w => areaBranchIds.Contains(w.Id) && w.IsDeleted == false);
                    break;
                case DataRetrievalLevel.Branch:
                    branches = queryDataService.GetFfbranchesWhere(w => (typeIds.Contains(w.Id) || typeCodes.Contains(w.BranchCode)) && w.IsDeleted == false);
                    break;
                case DataRetrievalLevel.Company:
                    branches = queryDataService.GetFfbranchesWhere(w => typeIds.Contains(w.CompanyId) && w.IsDeleted == false);
                    break;
                default:
                    return new List<OutputData>();
            }
            var branchIds = branches.Select(s => s.Id).ToList();
            areas = queryDataService.GetFfareasWhere(w => branchIds.Contains(w.BranchId) && w.IsDeleted == false
                && (query.Type != DataRetrievalLevel.Area || typeIds.Contains(w.Id) || typeCodes.Contains(w.AreaCode)));
            var areaIds = areas.Select(s => s.Id).ToList();
            DateTime start = query.ValueDateTime.Start, end = query.ValueDateTime.End;
            var values = queryDataService.GetFfareaMinuteOccupancyValuesWhere(w => areaIds.Contains(w.AreaId) && w.ValueDateTime >= start && w.ValueDateTime <= end);

            return values.OrderBy(o => o.AreaId).ThenBy(o => o.ValueDateTime).Select(s =>
            {
                var area = areas.First(f => f.Id == s.AreaId);
                var branch = branches.First(f => f.Id == area.BranchId);
                return new OutputData
                {
                    LocalDateTime = s.ValueDateTime,
                    CompanyId = branch.CompanyId,
                    BranchId = branch.Id,
                    BranchName = branch.BranchName,
                    BranchCode = branch.BranchCode,
                    AreaId = area.Id,
                    AreaName = area.Name,
                    SO01 = s.Occupancy
                };
            }).ToList();
        }

        /// <summary>
        /// The person heat map of the floor plans a widget query names (TypeId), summed over [Start, End) of its
        /// window as HeatMapService counts it (Cube.js, service token): one FloorPlanHeatMap per floor plan in Meta.
        /// </summary>
        public DataObjectOutputVM getHeatmapPerson(DataObjectInputVM DataInput, AccessToken DecryptedAccessToken)
        {
            var filters = new List<object>
            {
                new { member = HeatMapService.HeatMapCube + ".FloorplanId", @operator = "equals", values = DataInput.Query.TypeId.Select(s => s.ToString()).ToList() }
            };
            return new DataObjectOutputVM
            {
                WidgetId = DataInput.WidgetId,
                DataList = new List<OutputData>(),
                Meta = HeatMapService.GetHeatMaps(null, true, filters, DataInput.Query.ValueDateTime.Start, DataInput.Query.ValueDateTime.End)
            };
        }

        /// <summary>
        /// The issue GetData's PR02 groups a device by: the name of the first PR02 condition it meets, with PR02's
        /// default thresholds (storage 200 x 1,000,000, 3 reboots, memory 200 / 0.000128, 75 degrees); "None" if none.
        /// </summary>
        private string _CalculateAllServerDeviceViewIssue(AllServerDeviceView device)
        {
            return ((DeviceIssueType)Utility.ProcessDeviceIssueToIssueType(device, 200 * 1000000d, 3, 200 / 0.000128, 75)).ToString();
        }
    }
}
