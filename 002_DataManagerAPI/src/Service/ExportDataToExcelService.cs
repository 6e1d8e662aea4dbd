/*
 * Builds Excel export files of site and device status from rows that arrive in an OData response,
 * enriching them with database lookups and two HTTP services. GetDataList picks the path by data
 * type: site rows go through GetBranchData and, for meta exports, GetSummaryData to produce
 * per-company totals, while device rows go through GetDeviceData to produce one DeviceData row
 * each. Either result is then passed to ExportDataToExcel, which turns each non-empty list into a
 * named sheet and writes the workbook. The injected context is shared by the query methods;
 * GetFfbranchesWhere opens its own.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using static DataManagerAPI.Helpers.Utility;

namespace DataManagerAPI.Service
{
    public class ExportDataToExcelService
    {
        /// <summary>
        /// Injected context used by GetBranchData and GetDeviceData; their queries run
        /// synchronously on it, so the service shares the context's lifetime and threading limits.
        /// </summary>
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;
        #region Properties
        #endregion

        #region Constructor
        public ExportDataToExcelService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }
        #endregion Constructor
        /// <summary>
        /// Matching on dataType is exact and case-sensitive: only "Site" and "Device" produce a
        /// file, and any other value returns an empty ExportViewModel without touching the
        /// database. Exceptions from the database queries or the purchase-order call are not caught
        /// here; only the Excel step has its own try block.
        /// </summary>
        public ExportViewModel GetDataList<T>(string dataType, string companyName,ODataResponse<T> dataList,bool isMeta = false)
        {
            switch (dataType)
            {
                case "Site":
                    // The untyped OData value is converted to concrete view rows by the ParseTo
                    // helper before either branch runs.
                    List<AllServerBranchView> sitelist = dataList.value.ParseTo<List<AllServerBranchView>>();
                    ExportDataToExcelViewModel siteData = GetBranchData(sitelist, isMeta);
                    // For a non-meta site export GetBranchData returns an empty model, so no sheet
                    // is built from it.
                    return ExportDataToExcel(siteData, isMeta, companyName);

                case "Device":
                    List<AllServerDeviceView> deviceList = dataList.value.ParseTo<List<AllServerDeviceView>>();
                    ExportDataToExcelViewModel deviceData = GetDeviceData(deviceList, isMeta);
                    return ExportDataToExcel(deviceData, isMeta, companyName);

                default:
                    return new ExportViewModel();
            }
        }
        /// <summary>
        /// The three ID lists are matched independently, so a device is loaded when its company,
        /// server and branch each appear somewhere in the input, not necessarily on the same branch
        /// row. For example, with branches (company 1, server A, branch 10) and (company 2, server
        /// B, branch 20), a device with company 1, server B, branch 20 is also included.
        /// </summary>
        public ExportDataToExcelViewModel GetBranchData(List<AllServerBranchView> allServerBranchesList, bool isMeta)
        {
            //Get branch ids from allServerBranchesList list
            List<long> branchIDList = allServerBranchesList.Select(s => s.BranchId).ToList();
            //Get company ids from allServerBranchesList list
            List<long> companyIDlist = allServerBranchesList.Select(s => s.CompanyId).ToList();
            //Get server guids from allServerBranchesList list
            List<string> serverGuidList = allServerBranchesList.Select(s => s.ServerGuid).ToList();
            //Get list of devices matching the companies, servers and branches
            List<AllServerDeviceView> allServerDevicesList = retailCamControlPanelContext.AllServerDeviceView.AsNoTracking().Where(w => companyIDlist.Contains((long)w.CompanyId) && serverGuidList.Contains(w.ServerGuid) && branchIDList.Contains(w.BranchId)).ToList();
            // This model stays empty unless isMeta is true; only the summary list is filled here.
            ExportDataToExcelViewModel exportData = new ExportDataToExcelViewModel();

            if (isMeta)
            {
                // The JSON round trip copies the database view rows into AllServerDevicesVM by
                // matching property names; Newtonsoft skips properties that the target type lacks,
                // and target properties without a source keep their defaults.
                string serializeddata = JsonConvert.SerializeObject(allServerDevicesList);
                List<AllServerDevicesVM> allServerDevices = JsonConvert.DeserializeObject<List<AllServerDevicesVM>>(serializeddata.ToString());
                exportData = GetSummaryData(allServerBranchesList, allServerDevices);
            }
            return exportData;
        }
        /// <summary>
        /// Branches are looked up by branch ID only, and health checks by serial only; the
        /// per-device matches on server and serial happen later in memory. The stage list is
        /// fetched once per call, before the loop, so every device uses the same lookup table.
        /// </summary>
        public ExportDataToExcelViewModel GetDeviceData(List<AllServerDeviceView> allServerDevicesList, bool isMeta)
        {
            //Get branch ids of the devices
            List<long> branchIDList = allServerDevicesList.Select(s => s.BranchId).ToList();
            //Get serials of the devices
            List<string> allServerDeviceViewSerialList = allServerDevicesList.Select(s => s.Serial).ToList();
            //Get list of branches based on the Branch Ids
            List<AllServerBranchView> allServerBranchList = retailCamControlPanelContext.AllServerBranchView.AsNoTracking().Where(w => branchIDList.Contains(w.BranchId)).ToList();
            //Get health checks of the devices based on the serials
            List<CounterHealthChecks> counterHealthCheckList = retailCamControlPanelContext.CounterHealthChecks.Where(w => allServerDeviceViewSerialList.Contains(w.Serial)).ToList();
            ExportDataToExcelViewModel exportData = new ExportDataToExcelViewModel();
            // allServerDevices starts as a copy of the input rows and is replaced by the
            // purchase-order response when that call runs; it is read only inside the meta block
            // of the loop.
            string serializeddata = JsonConvert.SerializeObject(allServerDevicesList);
            List<AllServerDevicesVM> allServerDevices = JsonConvert.DeserializeObject<List<AllServerDevicesVM>>(serializeddata.ToString());
            var lstAccuracyAuditStage = GetAccuracyAuditStageList();
            if (isMeta)
            {
                // The remote call is skipped for an empty list, which leaves the copied rows in
                // place.
                if (allServerDevicesList.Count() > 0)
                {
                    using (WebClient wc = new WebClient())
                    {
                        var url = Utility.IsLocalDebug() ? $"http://localhost:53582/" : Utility.GetThisServerDataManagerHostAddress("CentralPortalUrl", "https://central-portal.example/");
                        string RequestUrl = url + "api/ResellerPortal/GetPurchaseOrderDate";
                        wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                        wc.Encoding = Encoding.UTF8;
                        // ServicePointManager.SecurityProtocol is process-wide, so this assignment
                        // also applies to every later outgoing connection in the application, not
                        // only to this request.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        // The whole device list is posted and the response is expected to be the
                        // same devices with PurchaseOrderDate filled; a failed request throws out
                        // of this method because nothing here catches it.
                        string response = wc.UploadString(RequestUrl, "POST", allServerDevicesList.Serialize());
                        allServerDevices = response.Deserialize<List<AllServerDevicesVM>>();
                    }
                }
            }
            allServerDevicesList.ForEach(f =>
            {
                // SLA is the whole number of days between the customer comment and a later closing
                // comment. A null timestamp passes the != 0 test, but the > comparison then yields
                // false, so SLA falls back to 0. Example: a close-case comment 20 days after the
                // customer comment gives 20, shown as "> 14"; a gap of 5.4 days rounds to 5.
                // Math.Round uses banker's rounding, so 2.5 becomes 2.
                double slaDays = (f.FfcdataIssueCommentTimestamp != 0 && f.CustomerDataIssueCommentTimestamp != 0 && (f.FfcdataIssueCategory ?? "").Contains("CLOSE CASE") && f.FfcdataIssueCommentTimestamp > f.CustomerDataIssueCommentTimestamp) ?
                      Math.Round((Utility.ConvertToDateTime(f.FfcdataIssueCommentTimestamp.Value) - Utility.ConvertToDateTime(f.CustomerDataIssueCommentTimestamp.Value)).TotalDays, 0) : 0;
                // Branch and health-check fields take the first row with the same branch ID and
                // server GUID (and serial for health checks); when there is none, the type's
                // default value is used. Nulls for LED, disabled status and system message are
                // replaced with 0, false and "-".
                DeviceData device = new DeviceData
                {
                    BranchCode = allServerBranchList.Where(w => w.BranchId == f.BranchId && w.ServerGuid == f.ServerGuid).Select(s => s.BranchCode).FirstOrDefault(),
                    BranchName = f.BranchName,
                    DeviceName = f.CameraName,
                    Serial = f.Serial,
                    CompanySerial = f.CompanySerial,
                    Firmware = f.CameraFirmwareVersion,
                    SiteVerificationDate = allServerBranchList.Where(w => w.BranchId == f.BranchId && w.ServerGuid == f.ServerGuid).Select(s => s.SiteVerifiedDate).FirstOrDefault(),
                    IsOnline = f.IsOnline,
                    LastHeartbeatDateTime = counterHealthCheckList.Where(w => w.BranchId == f.BranchId && w.ServerGuid == f.ServerGuid && w.Serial == f.Serial).Select(s => s.LastHeartBeatDateTime).FirstOrDefault(),
                    LEDLight = f.CounterLed ?? 0,
                    AllocationDate = f.LastAllocationDateTime,
                    VerificationStartDate = counterHealthCheckList.Where(w => w.BranchId == f.BranchId && w.ServerGuid == f.ServerGuid && w.Serial == f.Serial).Select(s => s.VerificationStartDateTime).FirstOrDefault(),
                    VerifiedDate = counterHealthCheckList.Where(w => w.BranchId == f.BranchId && w.ServerGuid == f.ServerGuid && w.Serial == f.Serial).Select(s => s.CounterVerifiedDateTime).FirstOrDefault(),
                    SLA = slaDays > 14 ? "> 14" : slaDays.ToString(),
                    WarrantyExpiryDate = f.WarrantyExpirationDate,
                    DisabledStatus = f.IsDisabled ?? false,
                    SystemMessage = f.AutomatedCounterLedreply ?? "-",


                };
               // Each pass over the stage list does the same lookup and writes the same result, so
               // the outcome equals a single lookup. When the list is empty because the stage
               // service failed, device.AccuracyAuditStage is never assigned.
               lstAccuracyAuditStage.ForEach(e =>
                {
                    // A stage of 0 is written back as 1 on the source row itself, so the input
                    // list is changed and stage 0 always shows the name of stage 1.
                    if (f.AccuracyAuditStage == 0)
                    {
                        f.AccuracyAuditStage = 1;
                    }
                    // The name stays null when no stage has this value.
                    var strAccuracyAuditStage = lstAccuracyAuditStage.Where(w => w.StageValue == f.AccuracyAuditStage).FirstOrDefault()?.StageName;


                    device.AccuracyAuditStage = strAccuracyAuditStage;

                });

                if (isMeta)
                {
                    // Purchase orders are matched by serial alone; a missing or null date becomes
                    // the Unix epoch rather than an empty cell.
                    device.PurchaseOrderDate = allServerDevices.Where(w => w.Serial == f.Serial).Select(s => s.PurchaseOrderDate).FirstOrDefault() ?? DateTime.Parse("1970-01-01 00:00:00.000");
                    device.FirstAllocatedBranchCode = f.FirstAllocateBranchCode;
                    device.FIrstAllocatedBranchID = f.FirstAllocateBranchId;
                    device.FIrstAllocatedBranchName = f.FirstAllocateBranchName;
                    device.FirstAllocationDateTime = f.FirstAllocationDateTime;
                    device.LastAllocationDateTime = f.LastAllocationDateTime;
                }
                exportData.Devices.Add(device);
            });

            return exportData;
        }
        /// <summary>
        /// Both parameters default to null, but OrderBy and Where on a null list throw
        /// ArgumentNullException, so callers must pass both lists.
        /// </summary>
        public ExportDataToExcelViewModel GetSummaryData(List<AllServerBranchView> allServerBranchesList = null, List<AllServerDevicesVM> allServerDevicesList = null)
        {

            ExportDataToExcelViewModel exportData = new ExportDataToExcelViewModel();

            // Sorting by name before grouping by ID yields one summary per company in name order,
            // because GroupBy keeps the order in which keys first appear. When two companies share
            // a name, their relative order follows the input.
            var allServerBranchViewGrouped = allServerBranchesList.OrderBy(o=>o.CompanyName).GroupBy(g => g.CompanyId).Select(group => new { group.Key, Data = group.ToList() }).ToList();

            // Devices whose last heartbeat is older than now minus 24 hours in UTC are left out of
            // the FensatixToAction count.
            int hoursToSubtract = 24;
            // The cutoff is UTC, and a heartbeat exactly at the cutoff still counts as recent
            // because the test is "not earlier than".
            DateTime LastOnlineTimeFrame = DateTime.UtcNow.AddHours(hoursToSubtract * -1);

            allServerBranchViewGrouped.ForEach(x =>
            {
                // All counts except TotalSites and TotalDevices also require the device's server
                // GUID to equal that of the company's first branch row. For example, a company
                // with branches on servers A and B, where A comes first, gets TotalDevices for
                // both servers, but offline, unverified, issue and to-action counts only for
                // server A. ServerAddress and ScheduleReportSentStatus come from the first
                // matching device.
                SummaryData summary = new SummaryData
                {
                    CompanyName = x.Data.Select(s => s.CompanyName).FirstOrDefault(),
                    TotalSites = x.Data.Select(s => s.BranchId).Distinct().Count(),
                    TotalDevices = allServerDevicesList.Where(w => x.Data.Select(s => s.BranchId).Contains(w.BranchId)).Count(),
                    TotalOfflineDevices = allServerDevicesList.Where(w => w.IsOnline == 0 && x.Data.Select(s => s.BranchId).Contains(w.BranchId) && w.ServerGuid == x.Data.Select(s => s.ServerGuid).First()).Count(),
                    ServerAddress = allServerDevicesList.Where(w => x.Data.Select(s => s.BranchId).Contains(w.BranchId) && w.ServerGuid == x.Data.Select(s => s.ServerGuid).First()).Select(s => s.Server).FirstOrDefault(),
                    TotalUnverified = allServerDevicesList.Where(w => w.IsVerified == !true  && x.Data.Select(s => s.BranchId).Contains(w.BranchId) && w.ServerGuid == x.Data.Select(s => s.ServerGuid).First()).Count(),
                    ScheduleReportSentStatus = allServerDevicesList.Where(w => x.Data.Select(s => s.BranchId).Contains(w.BranchId) && w.ServerGuid == x.Data.Select(s => s.ServerGuid).First()).Select(s => s.ReportSendStatus).FirstOrDefault(),
                    TotalIssueRaised = allServerDevicesList.Where(w => x.Data.Select(s => s.BranchId).Contains(w.BranchId) && w.ServerGuid == x.Data.Select(s => s.ServerGuid).First() && (!string.IsNullOrEmpty(w.CustomerDataIssueCategory) && ((w.CustomerDataIssueCategory ?? "").Contains("NOT ACCURATE") || (w.CustomerDataIssueCategory ?? "").Contains("MISSING DATA") || (w.CustomerDataIssueCategory ?? "").Contains("SALES CONVERSION ISSUE") || (w.CustomerDataIssueCategory ?? "").Contains("OTHERS")))).Count(),
                    FensatixToAction = allServerDevicesList.Where(w => w.LastHeartBeat.HasValue && !(Utility.ConvertToDateTime(w.LastHeartBeat.Value) < LastOnlineTimeFrame) &&
                     ((w.FfcdataIssueCommentTimestamp < w.CustomerDataIssueCommentTimestamp && !string.IsNullOrEmpty(w.CustomerDataIssueCategory) && !(w.CustomerDataIssueCategory ?? "").Contains("CLOSE CASE")) || 
                     (!string.IsNullOrEmpty(w.CustomerDataIssueCategory) && (w.FfcdataIssueCategory ?? "").Contains("TORTELIO INVESTIGATING")) || 
                     (!string.IsNullOrEmpty(w.CustomerDataIssueCategory) && string.IsNullOrEmpty(w.FfcdataIssueCategory))) && 
                     x.Data.Select(s => s.BranchId).Contains(w.BranchId) && w.ServerGuid == x.Data.Select(s => s.ServerGuid).First()).Count(),
                    CustomerToAction = allServerDevicesList.Where(w => ((!string.IsNullOrEmpty(w.FfcdataIssueCategory) && w.FfcdataIssueCommentTimestamp > w.CustomerDataIssueCommentTimestamp && !(w.FfcdataIssueCategory ?? "").Contains("TORTELIO INVESTIGATING") && !(w.CustomerDataIssueCategory ?? "").Contains("CLOSE CASE")) || (!string.IsNullOrEmpty(w.FfcdataIssueCategory) && (string.IsNullOrEmpty(w.CustomerDataIssueCategory) && (w.FfcdataIssueCommentTimestamp > w.CustomerDataIssueCommentTimestamp)))) && x.Data.Select(s => s.BranchId).Contains(w.BranchId) && w.ServerGuid == x.Data.Select(s => s.ServerGuid).First()).Count()

                };

                exportData.Summary.Add(summary);
            });
            return exportData;
        }
        /// <summary>
        /// Sheets are added in the order Summary, Sites, Devices, and only for non-empty lists. Any
        /// exception turns into an error message on the returned model instead of propagating.
        /// </summary>
        public ExportViewModel ExportDataToExcel(ExportDataToExcelViewModel exportData, bool isMeta, string companyName)
        {
            ExportViewModel response = new ExportViewModel();
            try
            {
                List<DataTableViewModel> dtviewmodel = new List<DataTableViewModel>();

                #region Export To Excel
                // The single & evaluates both operands; the Summary sheet is built only for meta
                // exports.
                if (exportData.Summary.Count > 0 & isMeta)
                {
                    DataTableGenerator<SummaryData> dataGenerator = new DataTableGenerator<SummaryData>();
                    // Each pair gives a SummaryData property name and the header text used for its
                    // column.
                    var columns = new List<ExportViewModel>
                        {
                            new ExportViewModel("CompanyName", "Company"),
                            new ExportViewModel("TotalSites", "Total Sites"),
                            new ExportViewModel("TotalDevices", "Total Devices"),
                            new ExportViewModel("TotalOfflineDevices", "Total Offline"),
                            new ExportViewModel("ServerAddress", "Server Address"),
                            new ExportViewModel("TotalUnverified", "Total Unverified"),
                            new ExportViewModel("ScheduleReportSentStatus", "Schedule Report Sent Status"),
                            new ExportViewModel("TotalIssueRaised", "Total Issue Raised"),
                            new ExportViewModel("FensatixToAction", "FensaTix to Action"),
                            new ExportViewModel("CustomerToAction", "Customer To Action")
                        };

                    DataTableViewModel deviceData = new DataTableViewModel(dataGenerator.GenerateDataTableWithFilter(exportData.Summary, columns), "Summary");
                    dtviewmodel.Add(deviceData);
                }
                if (exportData.Sites.Count > 0)
                {
                    DataTableGenerator<SiteData> dataGenerator = new DataTableGenerator<SiteData>();
                    var columns = new List<ExportViewModel>
                        {
                            new ExportViewModel("BranchCode", "Site Code"),
                            new ExportViewModel("BranchName", "Site Name"),
                            new ExportViewModel("ID", "ID"),
                            new ExportViewModel("CustomerCategory", "Customer Category"),
                            new ExportViewModel("CustomerComment", "Customer Coment"),
                            new ExportViewModel("CustomerLastUpdateDate", "Customer Last Update Date"),
                            new ExportViewModel("FensatixCategory", "FensaTix Category"),
                            new ExportViewModel("FensatixComment", "FensaTix Comment"),
                            new ExportViewModel("FensatixLastUpdateDate", "FensaTix Last Update Date"),
                        };
                    // Meta exports add the internal proactive-support columns after the standard
                    // site columns.
                    if (isMeta)
                    {
                        var meta = new List<ExportViewModel>
                            {
                                new ExportViewModel("ProactiveStages", "Stages"),
                                new ExportViewModel("ProactiveSupportPersonName", "Name"),
                                new ExportViewModel("ProactiveLineUpdateDateTime", "Internal Last Update Date")
                            };
                        columns.AddRange(meta);
                    }
                    DataTableViewModel deviceData = new DataTableViewModel(dataGenerator.GenerateDataTableWithFilter(exportData.Sites, columns, ""), "Sites");
                    dtviewmodel.Add(deviceData);

                }

                if (exportData.Devices.Count > 0)
                {
                    DataTableGenerator<DeviceData> dataGenerator = new DataTableGenerator<DeviceData>();
                    var columns = new List<ExportViewModel>
                        {
                            new ExportViewModel("BranchCode", "Site Code"),
                            new ExportViewModel("BranchName", "Site Name"),
                            new ExportViewModel("DeviceName", "Device Name"),
                            new ExportViewModel("Serial", "Serial"),
                            new ExportViewModel("CompanySerial", "Company Serial"),
                            new ExportViewModel("Firmware", "Firmware"),
                            new ExportViewModel("SiteVerificationDate", "Site Verification"),
                            new ExportViewModel("IsOnline", "Status (Online/Offline)"),
                            new ExportViewModel("LastHeartbeatDateTime", "Last Online"),
                            new ExportViewModel("LEDLight", "LED Light"),
                            new ExportViewModel("AllocationDate", "Allocation Date"),
                            new ExportViewModel("VerificationStartDate", "Verification Start Date"),
                            new ExportViewModel("VerifiedDate", "Verified Date"),
                            new ExportViewModel("AccuracyAuditStage", "Accuracy Audit Stage"),
                            new ExportViewModel("SLA", "SLA"),
                            new ExportViewModel("WarrantyExpiryDate", "Warranty Expiry Date"),
                            new ExportViewModel("DisabledStatus", "Disabled Status"),
                            new ExportViewModel("SystemMessage", "System Message")
                        };
                    // Meta exports append purchase-order and allocation columns to the standard
                    // device columns.
                    if (isMeta)
                    {
                        var meta = new List<ExportViewModel>
                            {
                                new ExportViewModel("PurchaseOrderDate", "Purchase Order Date"),
                                new ExportViewModel("FirstAllocatedBranchCode", "First Allocated Site Code"),
                                new ExportViewModel("FIrstAllocatedBranchID", "First Allocated Site Id"),
                                new ExportViewModel("FIrstAllocatedBranchName", "First Allocated Site Name"),
                                new ExportViewModel("FirstAllocationDateTime", "First Allocation DateTime"),
                                new ExportViewModel("LastAllocationDateTime", "Reallocation DateTime")
                            };
                        columns.AddRange(meta);
                    }
                    DataTableViewModel deviceData = new DataTableViewModel(dataGenerator.GenerateDataTableWithFilter(exportData.Devices, columns), "Devices");
                    dtviewmodel.Add(deviceData);
                }
                // The folder is relative to the process's working directory.
                string filePath = @"ExportExcel\";
                // The leading dash separates the company name from the prefix; an empty name still
                // leaves the dash, giving "IssueTracker--" followed by the time.
                companyName = "-" + companyName;
                var currentDateTime =Utility.GetLocalDateTime( DateTime.Now, TimeZone.CurrentTimeZone.ToString());
                // The "hh" format is a 12-hour clock with no AM/PM marker, so exports twelve hours
                // apart carry the same hour digits.
                string fileName = "IssueTracker" + companyName + "-" + currentDateTime.ToString("yyyy-MM-dd-hh-mm-ss");
                response =Utility.ExportToExcel(dtviewmodel, filePath, fileName);
                #endregion
            }
            catch (Exception ex)
            {
                Utility.ProcessExceptionDetails(ex);
                // If ExportToExcel threw, response is still the empty model created above, so the
                // caller gets only the error message.
                response.ErrorMessage = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }
        /// <summary>
        /// The predicate is translated by Entity Framework against Ffbranches. The method uses its
        /// own context rather than the injected one and disposes it once ToList has run, so the
        /// returned entities are no longer tracked.
        /// </summary>
        public List<Ffbranches> GetFfbranchesWhere(System.Linq.Expressions.Expression<System.Func<Ffbranches, bool>> predicate)
        {
            List<Ffbranches> ds = new List<Ffbranches>();
            using (RetailCamControlPanelContext context = new RetailCamControlPanelContext())
            {
                ds = context.Ffbranches.Where(predicate).ToList();
            }

            return ds;

        }

        /// <summary>
        /// Any failure, whether a non-success status or an exception, returns an empty list.
        /// GetDeviceData then leaves every device's stage name unset.
        /// </summary>
        public List<AccuracyAuditStageViewModel> GetAccuracyAuditStageList()
        {
            List<AccuracyAuditStageViewModel> objlist = new List<AccuracyAuditStageViewModel>();
            try
            {
                string url = Utility.GetProjectURL(ProjectEnum.CentralControlPanelAPI);
                string RequestUrl = url + "api/Action/GetAccuracyAuditStage";
                var client = new RestClient(RequestUrl);
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("content-type", "application/x-www-form-urlencoded");
                // The request is executed synchronously, so GetDeviceData waits for this service
                // before it builds any device row.
                IRestResponse response = client.Execute(request);
                if (response.IsSuccessful == true)
                {
                    objlist = JsonConvert.DeserializeObject<List<AccuracyAuditStageViewModel>>(response.Content);
                }
            }
            catch (Exception)
            {
            }

            return objlist;
        }
    }
}
