/*
 * Builds per-tuner graph data for VR11 and VR12 audit records over the last five working days. It
 * loads the tuner list, pulls the metric data and finds the five most recent weekdays before today
 * that are not public holidays. Records are filtered to those days and counted per tuner at stage
 * 8 and at stage 3 for each metric. These counts are summed to set the tuner order, then turned
 * into four graph series. Any exception is returned as status 500 rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;


namespace DataManagerAPI.Controllers
{

    public partial class GlobalVerificationController : ControllerBase
    {

        /// <summary>
        /// Data holds a TargetGraphDataWithXAxis with four series in fixed order: verification
        /// completed, verification tuned, reverification completed and reverification tuned.
        /// </summary>
        public ApiResponse Last5DaysTunedCountersbyTuner()
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                var odooUserIdList = globalVerificationService.GetJobRoleDetails(2, false, true, 2);
                // The counts below keep only records whose VerificationTuner is one of these
                // names, so tuners not returned by GetJobRoleDetails never appear.
                var odooUserActiveList = odooUserIdList.Select(s => s.Name).ToList();
                var metricCodeList = new List<MetricCode>() { MetricCode.VR11, MetricCode.VR12 };
                var datas = globalVerificationService.PullData(metricCodeList, DateOfConcern.AllocationDateTime).Data;
                // Round-tripping through JSON turns the service data into string-keyed
                // dictionaries, so the "VerificationView" key can be searched for.
                List<Dictionary<string, object>> list = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(JsonConvert.SerializeObject(datas));
                var response = new TargetGraphDataWithXAxis();
                List<GraphDataWithTarget> data = new List<GraphDataWithTarget>();
                var today = DateTime.Today;
                int daysCount = 0;
                // Starting at -1 means today is never included and the search begins with
                // yesterday.
                int cycle = -1;
                List<DateTime?> lastFiveDays = new List<DateTime?>();
                List<DateTime?> publicHolidayList = new List<DateTime?>();             

                //Get public holidays
                ApiResponse getPublicHoliday = Utility.GetPublicHoliday(today.Year);
                // Holidays are fetched only for today's year, so window dates in the previous year
                // are checked only for weekends.
                List<PublicHolidayVM> publicHolidays = JsonConvert.DeserializeObject<List<PublicHolidayVM>>(getPublicHoliday.Data.ToString()).ToList();
                publicHolidays.ForEach(obj => {
                    publicHolidayList.Add(obj.Date);
                });

                // Example: on a Monday with no holidays, Sunday and Saturday are skipped, and the
                // previous Friday, Thursday, Wednesday, Tuesday and Monday are collected.
                while (daysCount < 5)
                {
                    DateTime newTargetDate = today.AddDays(cycle);
                    if (!publicHolidayList.Contains(newTargetDate) && newTargetDate.DayOfWeek != DayOfWeek.Saturday && newTargetDate.DayOfWeek != DayOfWeek.Sunday)
                    {
                        lastFiveDays.Add(newTargetDate.Date);
                        daysCount++;
                    }
                    cycle--;
                }

              //get required data
               var tuneDetailsVR11 = new List<VerificationView>();
               var tuneDetailsVR12 = new List<VerificationView>();
               //Verification tune and completed
               var VR11completedCount = new Dictionary<string, int>();
               var VR11TunedCount = new Dictionary<string, int>();
               //ReVerification tune and completed
               var VR12completedCount = new Dictionary<string, int>();
               var VR12TunedCount = new Dictionary<string, int>();
              
              foreach (var obj in list)
               {
                   foreach (var key in obj.Keys)
                   {
                       if (key== "VerificationView")
                       {
                           // Every value in the dictionary is deserialized as a list of
                           // VerificationView, and only the first of these lists is used below.
                           List<object> values = obj.Select(s => s.Value).ToList();
                           List<List<VerificationView>> details = JsonConvert.DeserializeObject<List<List<VerificationView>>>(JsonConvert.SerializeObject(values));
                           // Keeps VR11 records that have a stage update time and either a
                           // non-empty tuner name or a non-zero tuner id; the next line limits
                           // them to the five-day window by update date.
                           tuneDetailsVR11 = details[0].Where(w =>w.VrMetricCode == "VR11" && (w.DeviceAccuracyAuditStageUpdateDateTime !=null && (w.VerificationTuner != null && w.VerificationTuner != "" || w.VerificationTunerOdooUserId !=0))).ToList();
                           tuneDetailsVR11 = tuneDetailsVR11.Where(x => lastFiveDays.Contains(x.DeviceAccuracyAuditStageUpdateDateTime.Value.Date)).ToList();
                           // Counting matches on VerificationTuner, so this call must run before
                           // the counts are built.
                           tuneDetailsVR11 = globalVerificationService.InsertOdooTunerName(tuneDetailsVR11,odooUserIdList);
                           // Records are grouped by tuner name, so a tuner with three stage-8
                           // records maps to 3; tuners with no matching record are absent rather
                           // than zero.
                           VR11completedCount = tuneDetailsVR11.Where(w => w.Auditstage == 8 && odooUserActiveList.Contains(w.VerificationTuner)).GroupBy(g => g.VerificationTuner).ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());
                           VR11TunedCount = tuneDetailsVR11.Where(w => (w.VerificationTunerOdooUserId != 0 || ((w.VerificationTuner != null) && (w.VerificationTuner != ""))) && w.Auditstage == 3 && odooUserActiveList.Contains(w.VerificationTuner)).GroupBy(g => g.VerificationTuner).ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());
                           // Repeats the VR11 steps for VR12 records, using the same day window
                           // and tuner list.
                           tuneDetailsVR12= details[0].Where(w => w.VrMetricCode == "VR12" && (w.DeviceAccuracyAuditStageUpdateDateTime != null && (w.VerificationTuner != null && w.VerificationTuner != "" || w.VerificationTunerOdooUserId != 0))).ToList();
                           tuneDetailsVR12 = tuneDetailsVR12.Where(x => lastFiveDays.Contains(x.DeviceAccuracyAuditStageUpdateDateTime.Value.Date)).ToList();
                           tuneDetailsVR12 = globalVerificationService.InsertOdooTunerName(tuneDetailsVR12,odooUserIdList);
                           VR12completedCount = tuneDetailsVR12.Where(w => w.Auditstage == 8 && odooUserActiveList.Contains(w.VerificationTuner)).GroupBy(g => g.VerificationTuner).ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());
                           VR12TunedCount = tuneDetailsVR12.Where(w => (w.VerificationTunerOdooUserId != 0 || ((w.VerificationTuner != null) && (w.VerificationTuner != ""))) && w.Auditstage == 3 && odooUserActiveList.Contains(w.VerificationTuner)).GroupBy(g => g.VerificationTuner).ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());

                           // Stops scanning this item's keys; a later list item holding the key
                           // would overwrite all four dictionaries.
                           break;
                       }

                   }
               }
                          
               //get overall tuner count summary and sort from highest to lowest
                List<Dictionary<string, int>> alldictionaries = new List<Dictionary<string, int>>();
                alldictionaries.Add(VR11completedCount);
                alldictionaries.Add(VR11TunedCount);
                alldictionaries.Add(VR12completedCount);
                alldictionaries.Add(VR12TunedCount);
                // Sums each tuner's values across all four dictionaries; for example, 2 VR11
                // completed plus 1 VR12 tuned gives a total of 3.
                var combinedDictionary = alldictionaries.SelectMany(d => d)
                    .GroupBy(kvp => kvp.Key)
                    .ToDictionary(g => g.Key, g => g.Sum(kvp => kvp.Value));
                var sortedDictionary = combinedDictionary.OrderByDescending(x => x.Value).ToList();

                //Build the graph data
                var graph1 = globalVerificationService.GenerateGraphDataWithTarget(VR11completedCount, sortedDictionary,odooUserIdList, "Verification", "Completed");
                var graph2 = globalVerificationService.GenerateGraphDataWithTarget(VR11TunedCount, sortedDictionary, odooUserIdList, "Verification", "Tuned");
                var graph3 = globalVerificationService.GenerateGraphDataWithTarget(VR12completedCount, sortedDictionary,odooUserIdList, "Reverification", "Completed");
                var graph4 = globalVerificationService.GenerateGraphDataWithTarget(VR12TunedCount, sortedDictionary,odooUserIdList, "Reverification", "Tuned");                
                data.Add(graph1);
                data.Add(graph2);
                data.Add(graph3);
                data.Add(graph4);
                response.Data = data;
                // The x-axis labels are the tuners in descending total order, matching the order
                // used for the series.
                response.xAxis = sortedDictionary.Select(kvp => kvp.Key).Distinct().ToList();
                apiResponse.Data = response;
            }
            catch (Exception ex)
            {
                // Failures anywhere above, such as unparsable holiday data, are reported here with
                // the full exception text.
                apiResponse.Status = 500;
                apiResponse.Error = ex.ToString();
            }

            return apiResponse;
        }
    }
}
