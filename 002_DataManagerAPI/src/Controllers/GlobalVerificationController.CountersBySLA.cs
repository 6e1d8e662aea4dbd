/*
 * Builds chart payloads from verification rows that globalVerificationService.PullData returns for
 * a set of metric codes, filtered by allocation date. Both endpoints round-trip the service result
 * through JSON into a list of string-keyed dictionaries, look for a "VerificationView" entry, and
 * read its rows as VerificationView objects. The first endpoint counts rows per company in three
 * Slagroup buckets and charts the ten companies with the largest totals. The second splits rows by
 * stage code and by first verification versus reverification, and hands each subset to GroupData.
 * The only shared state is the service field, and any exception becomes a 500 response carrying
 * the exception text.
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
using VariableExtension = LoggingManagers.Helper.VariableExtension;

namespace DataManagerAPI.Controllers
{
    public partial class GlobalVerificationController : ControllerBase
    {
        /// <summary>
        /// Returns a GraphDataWithXAxis whose xAxis lists up to ten company names and whose three
        /// series hold those companies' row counts per Slagroup bucket, index-aligned with xAxis.
        /// If nothing matches, the result has an empty xAxis and three empty series rather than an
        /// error.
        /// </summary>
        public ApiResponse Top10CompaniesWithMostUncertifiedCountersWithSLA()
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                List<MetricCode> metricCodes =
                    new List<MetricCode>() { MetricCode.VR14 };

                // Only VR14 rows are requested, so every row counted below belongs to that metric.
                var data = globalVerificationService.PullData(metricCodes, DateOfConcern.AllocationDateTime);

                // Serializing and deserializing turns whatever shape data.Data has into plain
                // dictionaries, so the "VerificationView" entry can be found by key name.
                List<Dictionary<string, object>> output = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(JsonConvert.SerializeObject(data.Data));

                Dictionary<string, int> withInThreeDaysSLA = new Dictionary<string, int>();
                Dictionary<string, int> fourToSevenDaysSLA = new Dictionary<string, int>();
                Dictionary<string, int> moreThanSevenDaysSLA = new Dictionary<string, int>();

                foreach (Dictionary<string, object> dictionary in output)
                {
                    foreach (string key in dictionary.Keys)
                    {
                        switch (key)
                        {
                            case "VerificationView":
                                // This collects every value in the dictionary, not only the
                                // "VerificationView" one, and the code then reads only the first
                                // collected list as data3[0]. Any extra entries must therefore
                                // also deserialize as lists of VerificationView, or the call
                                // throws and the catch returns 500.
                                List<object> rawData = dictionary.Select(s => s.Value).ToList();
                                var data3 = JsonConvert.DeserializeObject<List<List<VerificationView>>>(JsonConvert.SerializeObject(rawData));

                                // Rows with a null CompanyName are dropped because ToDictionary
                                // throws on a null key. Each matching dictionary replaces the
                                // three bucket maps instead of adding to them, so when several
                                // dictionaries carry the key only the last one counts. Example:
                                // three N1 rows for company A give withInThreeDaysSLA["A"] = 3.
                                withInThreeDaysSLA = data3[0].Where(w => w.Slagroup == "N1" && w.CompanyName != null).OrderBy(o => o.CompanyName).GroupBy(g => g.CompanyName).ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());
                                fourToSevenDaysSLA = data3[0].Where(w => w.Slagroup == "N2" && w.CompanyName != null).OrderBy(o => o.CompanyName).GroupBy(g => g.CompanyName).ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());
                                moreThanSevenDaysSLA = data3[0].Where(w => w.Slagroup == "N3" && w.CompanyName != null).OrderBy(o => o.CompanyName).GroupBy(g => g.CompanyName).ToDictionary(d => d.Key?.ToString(), d => d.ToList().Count());

                                break;
                        }
                    }
                }

                List<Dictionary<string, int>> list = new List<Dictionary<string, int>>();
                list.Add(withInThreeDaysSLA);
                list.Add(fourToSevenDaysSLA);
                list.Add(moreThanSevenDaysSLA);

                // Flattens the three bucket maps and sums per company to get a total across
                // buckets. Example: A with N1 = 2 and N3 = 5, and B with N2 = 4, give A = 7 and B
                // = 4.
                var result = list.SelectMany(d => d).GroupBy(kvp => kvp.Key, (key, kvps) => new { Key = key, Value = kvps.Sum(kvp => kvp.Value) }).ToDictionary(x => x.Key, x => x.Value);

                // Takes the ten largest totals, or fewer if fewer companies exist.
                // OrderByDescending is stable, so tied companies keep the order in which result
                // enumerates them.
                var result2 = result.OrderByDescending(x => x.Value).Take(10).ToList();

                GraphDataWithXAxis dataWithXAxis = new GraphDataWithXAxis();
                List<GraphData> dataList = new List<GraphData>();
                List<int> dataWithInThreeDaysSLA = new List<int>();
                List<int> dataFourToSevenDaysSLA = new List<int>();
                List<int> dataMoreThanSevenDaysSLA = new List<int>();

                GraphData withInThreeDaysSLAList = new GraphData();
                GraphData fourToSevenDaysSLAList = new GraphData();
                GraphData moreThanSevenDaysSLAList = new GraphData();

                // Each of the three loops walks result2 in the same order, so position i of every
                // series belongs to the same company. A company missing from a bucket gets 0 so
                // the lists stay equal in length. Example: A (7) in the first position yields 2, 0
                // and 5 in the three lists.
                foreach (KeyValuePair<string, int> kvp in result2)
                {
                    int value = withInThreeDaysSLA.ContainsKey(kvp.Key) ? withInThreeDaysSLA[kvp.Key] : 0;
                    dataWithInThreeDaysSLA.Add(value);
                }

                foreach (KeyValuePair<string, int> kvp in result2)
                {
                    int value2 = fourToSevenDaysSLA.ContainsKey(kvp.Key) ? fourToSevenDaysSLA[kvp.Key] : 0;
                    dataFourToSevenDaysSLA.Add(value2);
                }

                foreach (KeyValuePair<string, int> kvp in result2)
                {
                    int value3 = moreThanSevenDaysSLA.ContainsKey(kvp.Key) ? moreThanSevenDaysSLA[kvp.Key] : 0;
                    dataMoreThanSevenDaysSLA.Add(value3);
                }

                // The series are added in the order "> 7 days", "4 - 7 days", "<= 3 days", and
                // that is their order in the response.
                moreThanSevenDaysSLAList.Name = "> 7 days";
                moreThanSevenDaysSLAList.Data = dataMoreThanSevenDaysSLA;
                dataList.Add(moreThanSevenDaysSLAList);

                fourToSevenDaysSLAList.Name = "4 - 7 days";
                fourToSevenDaysSLAList.Data = dataFourToSevenDaysSLA;
                dataList.Add(fourToSevenDaysSLAList);
                
                withInThreeDaysSLAList.Name = "<= 3 days";
                withInThreeDaysSLAList.Data = dataWithInThreeDaysSLA;
                dataList.Add(withInThreeDaysSLAList);

                dataWithXAxis.Data = dataList;
                // The keys are already unique because they come from a dictionary, so Distinct
                // leaves the top-ten order unchanged and xAxis[i] still matches each series' index
                // i.
                dataWithXAxis.xAxis = result2.Select(kvp => kvp.Key).Distinct().ToList();

                apiResponse.Data = dataWithXAxis;
            }
            catch (Exception ex)
            {
                // Only the failure path sets Status here; Data stays as the new ApiResponse left
                // it, and the full exception text, including the stack trace, is returned to the
                // caller.
                apiResponse.Status = 500;
                apiResponse.Error = ex.ToString();
            }

            return apiResponse;
        }


        /// <summary>
        /// Returns twelve series for each "VerificationView" dictionary found: one pair per stage
        /// code VR01 to VR06, with each pair sharing a Name and differing in Stack. The xAxis is
        /// always the same three fixed labels.
        /// </summary>
        public ApiResponse GetUncompletedCountersBySLA()
        {
            ApiResponse apiResponse = new ApiResponse();

            try
            {
                // Rows with a VrMetricCode outside these six codes are not placed in any series
                // below.
                List<MetricCode> metricCodes = new List<MetricCode>() { MetricCode.VR01, MetricCode.VR02, MetricCode.VR03, MetricCode.VR04, MetricCode.VR05, MetricCode.VR06 };

                var data = globalVerificationService.PullData(metricCodes, DateOfConcern.AllocationDateTime);

                List<Dictionary<string, object>> output = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(JsonConvert.SerializeObject(data.Data));
                GraphDataWithXAxis dataWithXAxis = new GraphDataWithXAxis();
                List<GraphData> dataList = new List<GraphData>();
                List<string> xAxis = new List<string>();

                foreach (Dictionary<string, object> dictionary in output)
                {
                    foreach (string key in dictionary.Keys)
                    {
                        switch (key)
                        {
                            case "VerificationView":
                                // As in the first endpoint, every dictionary value is collected
                                // and only the first list, data3[0], is used, so extra entries
                                // must deserialize as VerificationView lists.
                                List<object> rawData = dictionary.Select(s => s.Value).ToList();
                                var data3 = JsonConvert.DeserializeObject<List<List<VerificationView>>>(JsonConvert.SerializeObject(rawData));

                                GraphData unassignedCallTask = new GraphData();
                                // The stage name comes from the enum description, so renaming the
                                // description changes the series Name that clients see.
                                string vr01 = VariableExtension.GetEnumDescription(StageName.Unassigned);
                                // A row counts as first verification when neither
                                // ReverifyStartTimestamp nor ReverificationFrequency is greater
                                // than 0. The reverification filters below take rows where either
                                // one is greater than 0.
                                var unassignedCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR01" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                unassignedCallTask.Name = vr01;
                                // GroupData turns the filtered rows into the series data. Its
                                // result is stored without further checks, so the shape of Data is
                                // whatever GroupData produces.
                                unassignedCallTask.Data = GroupData(unassignedCallTaskData);
                                unassignedCallTask.Stack = "Verification";

                                dataList.Add(unassignedCallTask);

                                GraphData reverifyUnassignedCallTask = new GraphData();

                                List<int> reverifyUnassignedCallTaskGroupData = new List<int>();

                                // This predicate is the exact negation of the one above, so every
                                // VR01 row lands in exactly one of the two series. The same
                                // pairing is repeated for VR02 to VR06.
                                var reverifyUnassignedCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR01" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                // Both series of a pair reuse the same Name, and only Stack tells
                                // the verification series apart from the reverification series.
                                reverifyUnassignedCallTask.Name = vr01;
                                reverifyUnassignedCallTask.Data = GroupData(reverifyUnassignedCallTaskData);
                                reverifyUnassignedCallTask.Stack = "Reverification";

                                dataList.Add(reverifyUnassignedCallTask);

                                // Series are appended in stage order VR01 to VR06, with
                                // verification before reverification, so a client reading dataList
                                // by position gets that fixed sequence.
                                GraphData newCallTask = new GraphData();
                                string vr02 = VariableExtension.GetEnumDescription(StageName.New);
                                var newCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR02" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                newCallTask.Name = vr02;
                                newCallTask.Data = GroupData(newCallTaskData);
                                newCallTask.Stack = "Verification";

                                dataList.Add(newCallTask);

                                GraphData reverifyNewCallTask = new GraphData();
                                var reverifyNewCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR02" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                reverifyNewCallTask.Name = vr02;
                                reverifyNewCallTask.Data = GroupData(reverifyNewCallTaskData);
                                reverifyNewCallTask.Stack = "Reverification";

                                dataList.Add(reverifyNewCallTask);

                                GraphData firstLineTuningCallTask = new GraphData();
                                string vr03 = VariableExtension.GetEnumDescription(StageName.FirstLineTuning);
                                var firstLineTuningCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR03" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                firstLineTuningCallTask.Name = vr03;
                                firstLineTuningCallTask.Data = GroupData(firstLineTuningCallTaskData);
                                firstLineTuningCallTask.Stack = "Verification";

                                dataList.Add(firstLineTuningCallTask);

                                GraphData reverifyFirstLineTuningCallTask = new GraphData();
                                var reverifyFirstLineTuningCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR03" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                reverifyFirstLineTuningCallTask.Name = vr03;
                                reverifyFirstLineTuningCallTask.Data = GroupData(reverifyFirstLineTuningCallTaskData);
                                reverifyFirstLineTuningCallTask.Stack = "Reverification";

                                dataList.Add(reverifyFirstLineTuningCallTask);

                                GraphData secondLineTuningCallTask = new GraphData();
                                string vr04 = VariableExtension.GetEnumDescription(StageName.SecondLineTuning);
                                var secondLineTuningCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR04" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                secondLineTuningCallTask.Name = vr04;
                                secondLineTuningCallTask.Data = GroupData(secondLineTuningCallTaskData);
                                secondLineTuningCallTask.Stack = "Verification";

                                dataList.Add(secondLineTuningCallTask);

                                GraphData reverifySecondLineTuningCallTask = new GraphData();
                                var reverifySecondLineTuningCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR04" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                reverifySecondLineTuningCallTask.Name = vr04;
                                reverifySecondLineTuningCallTask.Data = GroupData(reverifySecondLineTuningCallTaskData);
                                reverifySecondLineTuningCallTask.Stack = "Reverification";

                                dataList.Add(reverifySecondLineTuningCallTask);

                                GraphData ticketRaisedCallTask = new GraphData();
                                string vr05 = VariableExtension.GetEnumDescription(StageName.TicketRaised);
                                var ticketRaisedCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR05" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                ticketRaisedCallTask.Name = vr05;
                                ticketRaisedCallTask.Data = GroupData(ticketRaisedCallTaskData);
                                ticketRaisedCallTask.Stack = "Verification";

                                dataList.Add(ticketRaisedCallTask);

                                GraphData reverifyTicketRaisedCallTask = new GraphData();
                                var reverifyTicketRaisedCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR05" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                reverifyTicketRaisedCallTask.Name = vr05;
                                reverifyTicketRaisedCallTask.Data = GroupData(reverifyTicketRaisedCallTaskData);
                                reverifyTicketRaisedCallTask.Stack = "Reverification";

                                dataList.Add(reverifyTicketRaisedCallTask);

                                GraphData tunedCallTask = new GraphData();
                                string vr06 = VariableExtension.GetEnumDescription(StageName.Tuned);
                                var tunedCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR06" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                tunedCallTask.Name = vr06;
                                tunedCallTask.Data = GroupData(tunedCallTaskData);
                                tunedCallTask.Stack = "Verification";

                                dataList.Add(tunedCallTask);

                                GraphData reverifyTunedCallTask = new GraphData();
                                var reverifyTunedCallTaskData = data3[0].Where(w => w.VrMetricCode == "VR06" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0)).ToList();

                                reverifyTunedCallTask.Name = vr06;
                                reverifyTunedCallTask.Data = GroupData(reverifyTunedCallTaskData);
                                reverifyTunedCallTask.Stack = "Reverification";

                                dataList.Add(reverifyTunedCallTask);
                                // Unlike the first endpoint, dataList is appended to and never
                                // reset, so several matching dictionaries produce twelve more
                                // series each rather than replacing the earlier ones.
                                break;
                        }
                    }
                }

                dataWithXAxis.Data = dataList;

                // These labels are added even when no "VerificationView" key was found, in which
                // case the response carries the three labels with an empty series list.
                xAxis.Add("Within 3 days");
                xAxis.Add("4-7 days");
                xAxis.Add("> 7 days");
                dataWithXAxis.xAxis = xAxis;

                apiResponse.Data = dataWithXAxis;
                
            }
            catch (Exception ex)
            {
                // On any exception, including a failed deserialization or data3 having no first
                // element, the response gets status 500 and the exception text instead of chart
                // data.
                apiResponse.Status = 500;
                apiResponse.Error = ex.ToString();
            }

            // The same ApiResponse instance is returned on success and on failure, so callers must
            // check Status and Error rather than relying on an exception.
            return apiResponse;
        }
    }
}
