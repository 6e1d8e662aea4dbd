/*
 * Provides actions that each return one count of verification records, plus two helpers that count
 * records updated on the last five working days. Each count action lists its metric codes and asks
 * GlobalVerificationService.PullData for them by allocation date. It then round-trips the loosely
 * typed Data through JSON into a list of dictionaries keyed by each code's enum description and
 * counts the rows found under its code. Any exception becomes an ApiResponse with Status 500 and
 * the exception text, so callers always get a response object back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using DataManagerAPI.Service;
using DataManagerAPI.EnumItem;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Helpers;
using static LoggingManagers.Helper.VariableExtension;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public partial class GlobalVerificationController : ControllerBase
    {
        /// <summary>
        /// Built once per controller instance and shared by every action; it holds the database
        /// context the framework injects.
        /// </summary>
        private readonly GlobalVerificationService globalVerificationService;

        public GlobalVerificationController(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            // Constructed here rather than injected, so the service works on the same context
            // instance this controller received.
            this.globalVerificationService = new GlobalVerificationService(retailCamControlPanelContext);
        }

        [HttpGet]
        public ApiResponse AllocatedCounters()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            // One code is requested, so the service result is read as a list whose entry at index
            // 0 holds that code's rows.
            metricCodeList.Add(MetricCode.VR15);
            try
            {
                // Every action in this class passes DateOfConcern.AllocationDateTime, so all
                // counts are drawn by the same date rule.
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                // The service result is serialized and re-read so its loosely typed Data takes a
                // concrete shape: the VR15 rows under the code's description, as the other
                // endpoints read it.
                List<Dictionary<string, List<Databases.RetailCamControlPanel.VerificationView>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.VerificationView>>>>(JsonConvert.SerializeObject(serviceResult.Data));
                // An empty service result makes data[0] throw, and a missing description key
                // throws KeyNotFoundException; both fall into the catch and yield Status 500.
                List<Databases.RetailCamControlPanel.VerificationView> allocated = data[0][MetricCode.VR15.GetEnumDescription()];
                // Unlike the other counts, no Distinct is applied, so repeated rows are all
                // counted: three rows with two identical gives 3.
                result.Data = allocated.Count();
            }
            catch (Exception e)
            {
                // On failure Data keeps whatever default ApiResponse gives it; only Status and
                // Error are set.
                result.Status = 500;
                // e.ToString() carries the exception type, message, inner exceptions and stack
                // trace, not just the message.
                result.Error = e.ToString();
            }
            return result;
        }

        [HttpGet]
        public ApiResponse Certified()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            metricCodeList.Add(MetricCode.VR07);
            try
            {
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                // Unlike AllocatedCounters, the rows are read as CounterHealthChecks rather than
                // VerificationView.
                List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>>>(tempResult);
                List<Databases.RetailCamControlPanel.CounterHealthChecks> certified = data[0][MetricCode.VR07.GetEnumDescription()];
                // Distinct relies on CounterHealthChecks' own equality; with default reference
                // equality each deserialized row is a separate object, so rows merge only if that
                // type overrides Equals and GetHashCode.
                result.Data = certified.Distinct().Count();
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.ToString();
            }
            return result;
        }

        [HttpGet]
        public ApiResponse ResellerToTune()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            metricCodeList.Add(MetricCode.VR08);
            try
            {
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>>>(tempResult);
                // Same single-code pattern as Certified, reading the VR08 list under its
                // description.
                List<Databases.RetailCamControlPanel.CounterHealthChecks> resellerTuned = data[0][MetricCode.VR08.GetEnumDescription()];
                result.Data = resellerTuned.Distinct().Count();
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.ToString();
            }
            return result;
        }

        [HttpGet]
        public ApiResponse NoNeedToTune()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            metricCodeList.Add(MetricCode.VR09);
            try
            {
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>>>(tempResult);
                // Reads the VR09 list; a missing key for this code ends in the catch rather than a
                // zero count.
                List<Databases.RetailCamControlPanel.CounterHealthChecks> noTuneNeeded = data[0][MetricCode.VR09.GetEnumDescription()];
                result.Data = noTuneNeeded.Distinct().Count();
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.ToString();
            }
            return result;
        }

        [HttpGet]
        public ApiResponse Unassign()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            metricCodeList.Add(MetricCode.VR01);
            try
            {
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>>>(tempResult);
                // Reads the VR01 list and counts its distinct rows by the same equality rule as
                // Certified.
                List<Databases.RetailCamControlPanel.CounterHealthChecks> verficationNotAssigned = data[0][MetricCode.VR01.GetEnumDescription()];
                result.Data = verficationNotAssigned.Distinct().Count();
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Carries no verb attribute, unlike the actions above; it still takes the class-level
        /// controller/action route.
        /// </summary>
        public ApiResponse TicketRaised()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            metricCodeList.Add(MetricCode.VR05);
            try
            {
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>>>(tempResult);
                // Reads the VR05 list under its enum description.
                List<Databases.RetailCamControlPanel.CounterHealthChecks> ticketRaisedForVerification = data[0][MetricCode.VR05.GetEnumDescription()];
                result.Data = ticketRaisedForVerification.Distinct().Count();
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.ToString();
            }
            return result;
        }

        public ApiResponse PendingTuning()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            // Three codes are requested, and the lookups below read them by position in this same
            // order.
            metricCodeList.Add(MetricCode.VR02);
            metricCodeList.Add(MetricCode.VR03);
            metricCodeList.Add(MetricCode.VR04);
            try
            {
                List<Databases.RetailCamControlPanel.CounterHealthChecks> pendingTuning = new List<Databases.RetailCamControlPanel.CounterHealthChecks>();
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>>>(tempResult);
                // Indexes 0, 1 and 2 assume the service returns one dictionary per requested code
                // in request order; if the order differed, the key lookup would throw and the
                // action would return 500.
                pendingTuning.AddRange(data[0][MetricCode.VR02.GetEnumDescription()]);
                pendingTuning.AddRange(data[1][MetricCode.VR03.GetEnumDescription()]);
                pendingTuning.AddRange(data[2][MetricCode.VR04.GetEnumDescription()]);

                // Distinct runs over the merged lists, so a row equal to one in another code's
                // list counts once: 4 + 3 + 2 rows with one shared row gives 8.
                result.Data = pendingTuning.Distinct().Count();
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.ToString();
            }
            return result;
        }

        public ApiResponse PendingCertification()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            metricCodeList.Add(MetricCode.VR06);
            try
            {
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>>>(tempResult);
                // Reads the VR06 list; this action, like TicketRaised and PendingTuning, has no
                // verb attribute.
                List<Databases.RetailCamControlPanel.CounterHealthChecks> verificationPendignCertification = data[0][MetricCode.VR06.GetEnumDescription()];
                result.Data = verificationPendignCertification.Distinct().Count();
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.ToString();
            }
            return result;
        }

        public ApiResponse PendingActionFromOtherTeam()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            metricCodeList.Add(MetricCode.VR17);
            try
            {
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>>>(tempResult);
                // Reads the VR17 list under its enum description and counts its distinct rows.
                List<Databases.RetailCamControlPanel.CounterHealthChecks> pendingActionFromOther = data[0][MetricCode.VR17.GetEnumDescription()];
                result.Data = pendingActionFromOther.Distinct().Count();
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.ToString();
            }
            return result;
        }

        [HttpGet]
        public ApiResponse GetNumOfTuner()
        {
            ApiResponse result = new ApiResponse();
            List<MetricCode> metricCodeList = new List<MetricCode>();
            metricCodeList.Add(MetricCode.VR18);
            try
            {
                ApiResponse serviceResult = this.globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime);
                var tempResult = JsonConvert.SerializeObject(serviceResult.Data);
                List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, List<Databases.RetailCamControlPanel.CounterHealthChecks>>>>(tempResult);
                // Instead of looking up one key, this flattens every list in the first dictionary,
                // so rows under any key it holds are counted.
                var tunePerformed = data[0].SelectMany(x => x.Value);
                result.Data = tunePerformed.Distinct().Count();
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.ToString();
            }
            return result;
        }

        [HttpGet]
        public int GetLastFiveDaysTuned(List<Databases.RetailCamControlPanel.VerificationView> verificationViewList)
        {
            int result = 0;
            try
            {
                // DateTime.Today is the local date at midnight, so the offsets below step whole
                // calendar days.
                DateTime startDate = DateTime.Today;
                int countLastFive = 0;
                // Starting at -1 leaves today out of the window.
                var dayOffset = -1;
                List<DateTime?> lastFiveDays = new List<DateTime?>();
                List<DateTime?> publicHolidayList = new List<DateTime?>();
                // Holidays are fetched only for the current year, so when the walk below crosses
                // into the previous year those dates are checked only against weekends.
                var server = Utility.GetPublicHoliday(startDate.Year);
                // server.Data is turned to a string and parsed as a JSON list of PublicHolidayVM;
                // a null Data or unparsable text ends in the catch and a result of 0.
                var holidays = JsonConvert.DeserializeObject<List<ViewModels.PublicHolidayVM>>(server.Data.ToString()).ToList();
                holidays.ForEach(obj => { publicHolidayList.Add(obj.Date); });
                // Walks backwards until five qualifying days are found. If today is Monday,
                // offsets -1 and -2 are skipped as Sunday and Saturday, and the window runs from
                // Friday back to the previous Monday. A holiday on that Wednesday pushes it one
                // working day further back.
                while (countLastFive < 5)
                {
                    DateTime dateContent = startDate.AddDays(dayOffset);
                    // Contains compares full DateTime? values, so a holiday whose Date carries a
                    // time part would not match the midnight dateContent.
                    if (!publicHolidayList.Contains(dateContent) && dateContent.DayOfWeek != DayOfWeek.Saturday && dateContent.DayOfWeek != DayOfWeek.Sunday)
                    {
                        // Stored as a midnight date so it matches the .Date part of each row's
                        // timestamp below.
                        lastFiveDays.Add(dateContent.Date);
                        countLastFive++;
                    }
                    dayOffset--;
                }
                // Rows with no update time are dropped first, so .Value below cannot throw for
                // them.
                var tuned = verificationViewList.Where(x => x.DeviceAccuracyAuditStageUpdateDateTime != null).ToList();
                // Only the date part is compared, so any time of day on a window date counts.
                var tunedLastFiveDays = tuned.Where(x => lastFiveDays.Contains(x.DeviceAccuracyAuditStageUpdateDateTime.Value.Date)).ToList();
                result = tunedLastFiveDays.Count(); ;
            }
            catch (Exception) { }
            return result;
        }
        [HttpGet]
        public int GetLastFiveDaysCertified(List<Databases.RetailCamControlPanel.VerificationView> verificationViewList)
        {
            int result = 0;
            try
            {
                DateTime startDate = DateTime.Today;
                int countLastFive = 0;
                var dayOffset = -1;
                List<DateTime?> lastFiveDays = new List<DateTime?>();
                List<DateTime?> publicHolidayList = new List<DateTime?>();
                // Again only the current year's holidays are loaded for the day walk.
                var server = Utility.GetPublicHoliday(startDate.Year);
                var holidays = JsonConvert.DeserializeObject<List<ViewModels.PublicHolidayVM>>(server.Data.ToString()).ToList();
                holidays.ForEach(obj => { publicHolidayList.Add(obj.Date); });
                // Same backward walk: weekends and listed holidays are skipped until five days are
                // collected.
                while (countLastFive < 5)
                {
                    DateTime dateContent = startDate.AddDays(dayOffset);
                    if (!publicHolidayList.Contains(dateContent) && dateContent.DayOfWeek != DayOfWeek.Saturday && dateContent.DayOfWeek != DayOfWeek.Sunday)
                    {
                        lastFiveDays.Add(dateContent.Date);
                        countLastFive++;
                    }
                    dayOffset--;
                }
                var tuned = verificationViewList.Where(x => x.DeviceAccuracyAuditStageUpdateDateTime != null).ToList();
                // Filters on the tuning-stage timestamp, the same field the tuned helper uses.
                var tunedLastFiveDays = tuned.Where(x => lastFiveDays.Contains(x.DeviceAccuracyAuditStageUpdateDateTime.Value.Date)).ToList();
                result = tunedLastFiveDays.Count(); ;
            }
            catch (Exception) { }
            return result;
        }
    }
}
