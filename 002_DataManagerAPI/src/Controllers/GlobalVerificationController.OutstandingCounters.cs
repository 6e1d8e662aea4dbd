/*
 * Builds a per-tuner chart of outstanding verification work. It loads names from a job-role lookup
 * and pulls the VR14 metric by allocation time. It then splits the VerificationView rows by
 * Slagroup N1, N2 and N3 and by verification versus reverification, and counts rows per tuner in
 * each of the six buckets. The six count dictionaries are summed per tuner to order the x-axis
 * from the largest total down. Each dictionary then becomes one series built against that shared
 * order, and any exception is reported inside the returned response.
 */
using DataManagerAPI.EnumItem;
using DataManagerAPI.Models;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Net.Mime.MediaTypeNames;
using RetailCamControlPanelDB = DataManagerAPI.Databases.RetailCamControlPanel;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Options;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    /// <summary>
    /// Global Verification controller which expose all verification api's
    /// </summary>
    public partial class GlobalVerificationController : ControllerBase
    {
        /// <summary>
        /// Returns an ApiResponse whose Data is a GraphDataWithXAxis holding six series and the
        /// tuner names for the axis. On any exception Data is left unset, and Status and Error
        /// describe the failure instead.
        /// </summary>
        public ApiResponse OutstandingCountersByTuner()
        {
            ApiResponse res = new ApiResponse();
            try
            {
                // The lookup result is used twice. The full records go to InsertOdooTunerName for
                // each group, and the name list limits every count to tuners found in it. A row
                // whose tuner is null or not in the list is dropped from all six buckets.
                var list = globalVerificationService.GetJobRoleDetails(2, false, true, 2);
                var odooUserActiveList = list.Select(s => s.Name).ToList();

                List<MetricCode> metricCodes = new List<MetricCode> { MetricCode.VR14 };
                var getApiResVerification = globalVerificationService.PullData(metricCodes, DateOfConcern.AllocationDateTime);

                // Round-tripping through JSON turns the service's untyped Data into a list of
                // string-keyed dictionaries, so keys can be matched by name in the loop below.
                var getParsedDataMetric = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(Newtonsoft.Json.JsonConvert.SerializeObject(getApiResVerification.Data));

                var grapJsonStart = new ViewModels.GraphDataWithXAxis();
                var graphDatas = new List<ViewModels.GraphData>();

                // Declared before the loop so that if no item carries a VerificationView key all
                // six stay empty. That case still yields six series, over an empty axis.
                var dictVerifyN1_0_3Days = new Dictionary<string, int>();
                var dictVerifyN1_4_7Days = new Dictionary<string, int>();
                var dictVerifyN1_7Above = new Dictionary<string, int>();
                var dictReverifyN1_0_3Days = new Dictionary<string, int>();
                var dictReverifyN1_4_7Days = new Dictionary<string, int>();
                var dictReverifyN1_7Above = new Dictionary<string, int>();

                foreach (var item in getParsedDataMetric)
                {
                    foreach (string keyDb in item.Keys)
                    {
                        switch (keyDb)
                        {
                            case "VerificationView":
                                {
                                    // Takes every value of the item, not only the VerificationView
                                    // entry, and wraps them as a list of lists. Only the first
                                    // inner list is read below, so the rows counted come from the
                                    // item's first value.
                                    var data = item.Select(s => s.Value).ToList();
                                    var parsedData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<RetailCamControlPanelDB.VerificationView>>>(Newtonsoft.Json.JsonConvert.SerializeObject(data));

                                    // Because && binds tighter than ||, the test reads as: a
                                    // non-empty tuner name, or a nonzero tuner user id. The kept
                                    // rows are then passed through InsertOdooTunerName before
                                    // counting.
                                    var n1Data = parsedData[0].Where(w => w.Slagroup.ToString() == "N1" && (w.VerificationTuner != null && w.VerificationTuner != "" || w.VerificationTunerOdooUserId != 0)).ToList();
                                    n1Data = globalVerificationService.InsertOdooTunerName(n1Data, list);

                                    // first
                                    dictVerifyN1_0_3Days = n1Data
                                                        .Where(w => !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && odooUserActiveList.Contains(w.VerificationTuner))
                                                        .GroupBy(g => g.VerificationTuner)
                                                        .ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());

                                    // The two conditions are complements of each other. An item
                                    // counts as a reverification when either reverify field is
                                    // positive, and as a verification only when neither of them
                                    // is positive, so each item lands in exactly one of the pair.
                                    dictReverifyN1_0_3Days = n1Data
                                                    .Where(w => (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && odooUserActiveList.Contains(w.VerificationTuner))
                                                    .GroupBy(g => g.VerificationTuner)
                                                    .ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());

                                    // N2 rows go through the same filter and split as N1. They
                                    // feed the dictionaries later labelled 4 - 7 Days, despite the
                                    // N1 in their names.
                                    var n2Data = parsedData[0].Where(w => w.Slagroup.ToString() == "N2" && (w.VerificationTuner != null && w.VerificationTuner != "" || w.VerificationTunerOdooUserId != 0)).ToList();
                                    n2Data = globalVerificationService.InsertOdooTunerName(n2Data, list);
                                    // 2nd
                                    dictVerifyN1_4_7Days = n2Data
                                                .Where(w => !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && odooUserActiveList.Contains(w.VerificationTuner))
                                                .GroupBy(g => g.VerificationTuner)
                                                .ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());

                                    dictReverifyN1_4_7Days = n2Data
                                                .Where(w => (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && odooUserActiveList.Contains(w.VerificationTuner))
                                                .GroupBy(g => g.VerificationTuner)
                                                .ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());

                                    // N3 rows feed the dictionaries labelled > 7 Days, while the
                                    // N1 group above feeds the <= 3 Days series.
                                    var n3Data = parsedData[0].Where(w => w.Slagroup.ToString() == "N3" && (w.VerificationTuner != null && w.VerificationTuner != "" || w.VerificationTunerOdooUserId != 0)).ToList();
                                    n3Data = globalVerificationService.InsertOdooTunerName(n3Data, list);
                                    // 3rd
                                    dictVerifyN1_7Above = n3Data
                                                    .Where(w => !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && odooUserActiveList.Contains(w.VerificationTuner))
                                                    .GroupBy(g => g.VerificationTuner)
                                                    .ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());

                                    dictReverifyN1_7Above = n3Data
                                                    .Where(w => (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && odooUserActiveList.Contains(w.VerificationTuner))
                                                    .GroupBy(g => g.VerificationTuner)
                                                    .ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());
                                }
                                // Each item with a VerificationView key reassigns all six
                                // dictionaries. When several items carry that key, only the last
                                // one's counts reach the chart.
                                break;
                        }
                    }
                }

                var allDictionaries = new List<Dictionary<string, int>>();
                allDictionaries.Add(dictVerifyN1_0_3Days);
                allDictionaries.Add(dictReverifyN1_0_3Days);
                allDictionaries.Add(dictVerifyN1_4_7Days);
                allDictionaries.Add(dictReverifyN1_4_7Days);
                allDictionaries.Add(dictVerifyN1_7Above);
                allDictionaries.Add(dictReverifyN1_7Above);
                // Sums each tuner's counts across all six buckets and orders tuners by total,
                // highest first. For example, a tuner with 2 N1 verifications and 1 N3
                // reverification totals 3, so it comes after a tuner with 5 N2 verifications.
                var dictYAxisSorted = allDictionaries.SelectMany(d => d)
                            .GroupBy(kvp => kvp.Key)
                            .ToDictionary(g => g.Key, g => g.Sum(kvp => kvp.Value))
                            .OrderByDescending(x => x.Value).ToList();



                // Every series is built from one bucket plus the same sorted totals list. Series
                // are added in the order created here: verification > 7, 4 - 7 and <= 3 Days, then
                // reverification in the same order.
                var data0 = globalVerificationService.GenerateGraphData(dictVerifyN1_7Above, dictYAxisSorted, "Verification > 7 Days");
                var data1 = globalVerificationService.GenerateGraphData(dictVerifyN1_4_7Days, dictYAxisSorted, "Verification 4 - 7 Days");
                var data2 = globalVerificationService.GenerateGraphData(dictVerifyN1_0_3Days, dictYAxisSorted, "Verification <= 3 Days");

                var data3 = globalVerificationService.GenerateGraphData(dictReverifyN1_7Above, dictYAxisSorted, "Reverification > 7 Days");
                var data4 = globalVerificationService.GenerateGraphData(dictReverifyN1_4_7Days, dictYAxisSorted, "Reverification 4 - 7 Days");
                var data5 = globalVerificationService.GenerateGraphData(dictReverifyN1_0_3Days, dictYAxisSorted, "Reverification <= 3 Days");


                graphDatas.Add(data0);
                graphDatas.Add(data1);
                graphDatas.Add(data2);
                graphDatas.Add(data3);
                graphDatas.Add(data4);
                graphDatas.Add(data5);

                grapJsonStart.Data = graphDatas;
                // Keys are already unique after the grouping above, so Distinct leaves the
                // descending-total order unchanged and the axis lists each tuner once.
                grapJsonStart.xAxis = dictYAxisSorted.Select(kvp => { var (Key, Value) = kvp; return Key; }).Distinct().ToList();
                res.Data = grapJsonStart;
            }
            catch (Exception ex)
            {
                // The failure is carried in the response body rather than thrown. ex.ToString()
                // includes the exception type, message and stack trace.
                res.Status = 500;
                res.Error = ex.ToString();
            }
            return res;
        }
    }
}
