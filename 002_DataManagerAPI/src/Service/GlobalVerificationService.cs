using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.ViewModels;
using FensaTix.Utility;
using LoggingManagers.Helper;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using RestSharp;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// The global verification team's data: the counters of each verification metric (VR codes) from CounterHealthChecks
    /// and VerificationView, the tuners of the ERP, chart series and the daily site discrepancy summaries.
    /// </summary>
    public class GlobalVerificationService
    {
        /// <summary>
        /// The key of the VerificationView rows in the data of PullData.
        /// </summary>
        public const string VerificationViewKey = "VerificationView";

        private readonly RetailCamControlPanelContext db;

        public GlobalVerificationService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            db = retailCamControlPanelContext;
        }

        /// <summary>
        /// Data is a list with, for each metric code in the order asked, a dictionary of the code's description to its
        /// rows, then one dictionary of "VerificationView" to the VerificationView rows of all the codes asked.
        /// The rows of a code come from CounterHealthChecks (VR01–VR09, VR16–VR18) or VerificationView (VR11, VR12,
        /// VR14, VR15; VR19 with each row's device profile). The view rows are in the order of the date of concern.
        /// </summary>
        public ApiResponse PullData(List<MetricCode> metricCodes, DateOfConcern dateOfConcern)
        {
            var response = new ApiResponse();
            var codes = metricCodes.Select(s => s.GetEnumDescription()).ToList();
            var viewRows = db.VerificationView.AsNoTracking().Where(w => codes.Contains(w.VrMetricCode)).ToList();
            viewRows = dateOfConcern == DateOfConcern.Reverification
                ? viewRows.OrderBy(o => o.Reverifydatetime).ToList()
                : viewRows.OrderBy(o => o.Allocationdatetime).ToList();

            var data = new List<Dictionary<string, object>>();
            foreach (MetricCode metricCode in metricCodes)
            {
                string code = metricCode.GetEnumDescription();
                data.Add(new Dictionary<string, object> { { code, GetMetricRows(metricCode, code, viewRows) } });
            }
            data.Add(new Dictionary<string, object> { { VerificationViewKey, viewRows } });
            response.Data = data;
            return response;
        }

        private object GetMetricRows(MetricCode metricCode, string code, List<VerificationView> viewRows)
        {
            var assigned = db.CounterHealthChecks.AsNoTracking().Where(w => (w.VerificationTunerOdooUserId != null && w.VerificationTunerOdooUserId != 0) || (w.VerificationTuner != null && w.VerificationTuner != ""));
            switch (metricCode)
            {
                case MetricCode.VR01:
                    // Unassigned: no tuner id or no tuner name, and not yet completed, sent to the reseller or left untuned.
                    var excludeStage = new List<int> { 6, 7, 8 };
                    return db.CounterHealthChecks.AsNoTracking().Where(w => (w.VerificationTunerOdooUserId == null || w.VerificationTunerOdooUserId == 0 || w.VerificationTuner == null || w.VerificationTuner == "") && !excludeStage.Contains(w.AuditStage)).ToList();
                case MetricCode.VR02:
                    return assigned.Where(w => w.AuditStage == 1).ToList();
                case MetricCode.VR03:
                    return assigned.Where(w => w.AuditStage == 2).ToList();
                case MetricCode.VR04:
                    return assigned.Where(w => w.AuditStage == 4).ToList();
                case MetricCode.VR05:
                    return assigned.Where(w => w.AuditStage == 5).ToList();
                case MetricCode.VR06:
                    return assigned.Where(w => w.AuditStage == 3).ToList();
                case MetricCode.VR07:
                    return db.CounterHealthChecks.AsNoTracking().Where(w => w.AuditStage == 8).ToList();
                case MetricCode.VR08:
                    return db.CounterHealthChecks.AsNoTracking().Where(w => w.AuditStage == 6).ToList();
                case MetricCode.VR09:
                    return db.CounterHealthChecks.AsNoTracking().Where(w => w.AuditStage == 7).ToList();
                case MetricCode.VR16:
                    // Outstanding tuning: assigned, and new, in first or second line tuning, or with a ticket raised.
                    var outstandingStage = new List<int> { 1, 2, 4, 5 };
                    return assigned.Where(w => outstandingStage.Contains(w.AuditStage)).ToList();
                case MetricCode.VR17:
                    // Pending action from another team: a ticket raised, or sent to the reseller to tune.
                    return db.CounterHealthChecks.AsNoTracking().Where(w => w.AuditStage == 5 || w.AuditStage == 6).ToList();
                case MetricCode.VR18:
                    // One row per tuner that holds counters.
                    return assigned.ToList().GroupBy(g => g.VerificationTunerOdooUserId > 0 ? g.VerificationTunerOdooUserId.ToString() : g.VerificationTuner).Select(s => s.First()).ToList();
                case MetricCode.VR19:
                    var serials = viewRows.Where(w => w.VrMetricCode == code).Select(s => s.Serial).Distinct().ToList();
                    var profiles = db.DeviceProfileDetails.AsNoTracking().Where(w => serials.Contains(w.DeviceSerial)).ToList();
                    return viewRows.Where(w => w.VrMetricCode == code)
                        .SelectMany(row => profiles.Where(p => p.DeviceSerial == row.Serial).DefaultIfEmpty(), (row, profile) => ToViewModel(row, profile?.DeviceProfileId))
                        .ToList();
                default:
                    return viewRows.Where(w => w.VrMetricCode == code).ToList();
            }
        }

        private static VerificationViewVM ToViewModel(VerificationView row, string deviceProfileId)
        {
            var viewModel = JsonConvert.DeserializeObject<VerificationViewVM>(JsonConvert.SerializeObject(row));
            viewModel.DeviceProfileId = deviceProfileId;
            return viewModel;
        }

        /// <summary>
        /// The workers of a job role in the ERP (GET {OdooWebAPIUrl}api/odoo/GetJobRoleDetails): the tuners.
        /// </summary>
        public List<JobRoleDetailVM> GetJobRoleDetails(int jobId, bool includeManagers, bool activeOnly, int departmentId)
        {
            var request = new RestRequest("api/odoo/GetJobRoleDetails", Method.GET);
            request.AddQueryParameter("jobId", jobId.ToString());
            request.AddQueryParameter("includeManagers", includeManagers.ToString());
            request.AddQueryParameter("activeOnly", activeOnly.ToString());
            request.AddQueryParameter("departmentId", departmentId.ToString());
            IRestResponse response = new RestClient(TORTELIOUtility.GetProjectURL((int)ProjectURL.OdooWebAPI)).Execute(request);
            if (!response.IsSuccessful)
            {
                throw new Exception($"The ERP's job role list failed: {(int)response.StatusCode} {response.ErrorMessage ?? response.Content}");
            }
            return JsonConvert.DeserializeObject<List<JobRoleDetailVM>>(response.Content) ?? new List<JobRoleDetailVM>();
        }

        /// <summary>
        /// Fills the tuner name of the rows that carry only the tuner's ERP user id.
        /// </summary>
        public List<VerificationView> InsertOdooTunerName(List<VerificationView> verificationViews, List<JobRoleDetailVM> jobRoles)
        {
            foreach (var row in verificationViews.Where(w => string.IsNullOrEmpty(w.VerificationTuner) && w.VerificationTunerOdooUserId != 0))
            {
                row.VerificationTuner = jobRoles.FirstOrDefault(f => f.OdooUserId == row.VerificationTunerOdooUserId)?.Name;
            }
            return verificationViews;
        }

        /// <summary>
        /// A series with the count of each key of the sorted list, in its order (0 for a key without a count).
        /// </summary>
        public GraphData GenerateGraphData(Dictionary<string, int> counts, List<KeyValuePair<string, int>> sortedList, string name, string stack = "")
        {
            return new GraphData
            {
                Name = name,
                Stack = stack,
                Data = sortedList.Select(s => s.Key != null && counts.TryGetValue(s.Key, out int count) ? count : 0).ToList()
            };
        }

        /// <summary>
        /// As GenerateGraphData, with the target of each key's tuner (0 for one not in the job role list).
        /// </summary>
        public GraphDataWithTarget GenerateGraphDataWithTarget(Dictionary<string, int> counts, List<KeyValuePair<string, int>> sortedList, List<JobRoleDetailVM> jobRoles, string stack, string name)
        {
            var graphData = GenerateGraphData(counts, sortedList, name, stack);
            return new GraphDataWithTarget
            {
                Name = graphData.Name,
                Stack = graphData.Stack,
                Data = graphData.Data,
                Target = sortedList.Select(s => jobRoles.FirstOrDefault(f => f.Name == s.Key)?.Target ?? 0).ToList()
            };
        }

        /// <summary>
        /// The device profiles (DeviceProfiles rows), in the order of their keys.
        /// </summary>
        public List<DeviceProfileVM> GetDeviceProfileList()
        {
            return db.DeviceProfiles.AsNoTracking().OrderBy(o => o.ProfileKey).ToList().Select(s => new DeviceProfileVM
            {
                ProfileKey = s.ProfileKey,
                ProfileName = s.ProfileName,
                Category = s.Category,
                VisibleIn = string.IsNullOrEmpty(s.VisibleIn) ? new List<string>() : s.VisibleIn.Split(',').Select(v => v.Trim()).ToList()
            }).ToList();
        }

        /// <summary>
        /// The site discrepancy summaries of a day (SiteDiscrepancySummaries rows of that date) added up per region
        /// (regional) or over all sites: sites, in and out counts and the in/out discrepancy in percent.
        /// </summary>
        public object AggregateSiteDiscrepancySummaries(DateTime date, bool regional)
        {
            var day = date.Date;
            var sites = db.SiteDiscrepancySummaries.AsNoTracking().Where(w => w.Date == day).ToList();
            return sites.GroupBy(g => regional ? g.Region : "Global")
                .OrderBy(o => o.Key)
                .Select(group => new SiteDiscrepancySummaryVM
                {
                    Region = group.Key,
                    Date = day,
                    SiteCount = group.Select(s => new { s.ServerGuid, s.BranchId }).Distinct().Count(),
                    InCount = group.Sum(s => s.InCount),
                    OutCount = group.Sum(s => s.OutCount),
                    Discrepancy = group.Sum(s => s.InCount) == 0 ? 0 : Math.Round((double)(group.Sum(s => s.InCount) - group.Sum(s => s.OutCount)) * 100 / group.Sum(s => s.InCount), 2)
                }).ToList();
        }
    }
}
