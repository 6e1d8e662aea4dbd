/*
 * Builds chart data for a GET endpoint that counts verification and reverification records per day
 * and per stage over the 30 whole days before today. Records for nine metric codes are pulled in
 * one service call and sent through a JSON round trip to become dictionaries. When a dictionary
 * holds a "VerificationView" key, the first list of records in it is filtered once per metric code
 * and once per stack. Each metric code yields two series named after the same stage: one stacked
 * as "Verification" and bucketed by allocation date, the other stacked as "Reverification" and
 * bucketed by reverify date. All series are collected in one list that becomes the response data,
 * and any exception turns the response into status 500 with the exception text.
 */
using System;
using AutoMapper;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;
using System.Linq;
using DataManagerAPI.Databases;
using DataManagerAPI.EnumItem;
using System.Data;
using Newtonsoft.Json.Linq;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;
using VariableExtension = LoggingManagers.Helper.VariableExtension;


namespace DataManagerAPI.Controllers
{
    public partial class GlobalVerificationController : ControllerBase
    {
        /// <summary>
        /// Takes no parameters, and the window always ends at the server's current local date, so
        /// calls made on either side of local midnight cover different days. The response carries
        /// 18 series for each dictionary that has the "VerificationView" key. They come in the
        /// order VR01 verification, VR01 reverification, VR02 verification and so on through VR09.
        /// </summary>
        [HttpGet]
        public ApiResponse GetLast30DaysVerificationReverificationWithStages()
        {
            // The same object is returned on both paths: only Data is set on success, and only
            // Status and Error are set on failure.
            ApiResponse rspn = new ApiResponse();
            // Collects every series from all matched dictionaries. It is assigned to the response
            // only after the loops finish, so a failure partway through leaves no partial series
            // in the response.
            List<GraphData> gd = new List<GraphData>();
            // The nine metric codes requested from the service. Each block below matches records
            // by the code's string form, such as "VR01", against VrMetricCode. A code added here
            // therefore also needs its own pair of blocks before it appears in the output.
            List<MetricCode> metricList = new List<MetricCode>(){ MetricCode.VR01, MetricCode.VR02, MetricCode.VR03, MetricCode.VR04, MetricCode.VR05, MetricCode.VR06, MetricCode.VR07, MetricCode.VR08, MetricCode.VR09 };
            // Midnight at the start of today in local time. It is the exclusive upper bound, so
            // records dated today are left out.
            DateTime filteredDateTime = DateTime.Now.Date;
            // Inclusive lower bound. With today as day D, the window runs from D-30 to D-1, which
            // is 30 whole days.
            DateTime last30Days = filteredDateTime.AddDays(-30).Date;
            try
            {
                // DateOfConcern.AllocationDateTime is passed to the service as is. The
                // reverification series below still bucket on Reverifydatetime in this method.
                ApiResponse pullGlobalVerificationData = globalVerificationService.PullData(metricList, DateOfConcern.AllocationDateTime);


                // Serializing Data and reading it back turns whatever object the service returned
                // into plain string-keyed dictionaries. If its shape does not fit a list of such
                // objects, the deserializer throws and the catch below produces the 500 response.
                List<Dictionary<string, object>> tempRequestResponse = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(JsonConvert.SerializeObject(pullGlobalVerificationData.Data));
                // Every dictionary in the list is visited, and each one with a "VerificationView"
                // key adds another full set of 18 series to gd.
                foreach (Dictionary<string, object> KVP in tempRequestResponse)
                {
                    foreach (string k in KVP.Keys)
                    {
                        // Keys other than "VerificationView" match no case, so they fall through
                        // the switch and add nothing.
                        switch (k) 
                        {
                            // A switch on a string compares ordinally, so the key must match
                            // exactly, including case.
                            case "VerificationView":
                                // All values of the dictionary are taken, not only the one under
                                // the matched key. Every value must therefore deserialize as a
                                // list of VerificationView records for the next line to succeed.
                                List<object> TopBranchData = KVP.Select(s => s.Value).ToList();
                                // Only the first inner list, verificationView[0], is queried
                                // below. An empty outer list makes that index throw, and a null
                                // inner list makes Where throw; both end in the 500 response.
                                List<List<VerificationView>> verificationView = JsonConvert.DeserializeObject<List<List<VerificationView>>>(JsonConvert.SerializeObject(TopBranchData));

                                #region VR01
                                {
                                    // Each series sits in its own brace block, so the names
                                    // graphData, name and the query result can be reused by the
                                    // next block without clashing.
                                    GraphData graphData = new GraphData();
                                    // Series names come from the description of a StageName value.
                                    // VR01 maps to Unassigned here, and the later blocks map VR02
                                    // to VR09 onto New, FirstLineTuning, SecondLineTuning,
                                    // TicketRaised, Tuned, Completed, ResellerToTune and
                                    // NoNeedToTune in that order.
                                    string name = VariableExtension.GetEnumDescription(StageName.Unassigned);
                                    // Verification counts are bucketed by allocation date and only
                                    // take records where neither ReverifyStartTimestamp nor
                                    // ReverificationFrequency is positive. Sorting before grouping
                                    // keeps the groups in ascending date order, because GroupBy
                                    // keeps the order in which each key first appears. Days with
                                    // no records produce no group here.
                                    var tempGetVerification = verificationView[0].Where(w => w.VrMetricCode == "VR01" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Allocationdatetime.Date >= last30Days && w.Allocationdatetime.Date < filteredDateTime).OrderBy(o => o.Allocationdatetime.Date).GroupBy(g => g.Allocationdatetime.Date)
                                                  .Select(group => new EmptyData()
                                                  {
                                                      DateTime = group.Key,
                                                      Data = group.ToList().Count()
                                                  }).ToList();
                                    // The verification and reverification series for a stage carry
                                    // the same Name, so Stack is the only field that tells the
                                    // pair apart.
                                    graphData.Name = name;
                                    // The per-day counts hold entries only for days with at least
                                    // one record. They are handed with the window start to
                                    // InsertEmptyData, whose result becomes the series data.
                                    graphData.Data = InsertEmptyData(last30Days, tempGetVerification);
                                    // Series sharing the "Verification" label are stacked
                                    // together, so the label string must be spelled the same in
                                    // all nine verification blocks.
                                    graphData.Stack = "Verification";
                                    // Adding here fixes the output order: the verification series
                                    // of a stage always comes directly before its reverification
                                    // series.
                                    gd.Add(graphData);
                                }

                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.Unassigned);
                                    // Reverification takes exactly the records the verification
                                    // query rejects on the timestamp and frequency test, so within
                                    // one metric code a record counts in at most one of the two
                                    // series. It is dated by Reverifydatetime instead of
                                    // Allocationdatetime, so a record whose reverify date falls
                                    // outside the window is dropped even if its allocation date is
                                    // inside. For example, a VR01 record with
                                    // ReverificationFrequency 2 and ReverifyStartTimestamp 0
                                    // passes this test and is counted on its reverify day only.
                                    var tempGetReverification = verificationView[0].Where(w => w.VrMetricCode == "VR01" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Reverifydatetime.Date >= last30Days && w.Reverifydatetime.Date < filteredDateTime).OrderBy(o => o.Reverifydatetime.Date).GroupBy(g => g.Reverifydatetime.Date)
                                                               .Select(group => new EmptyData()
                                                               {
                                                                   DateTime = group.Key,
                                                                   Data = group.ToList().Count()
                                                               }).ToList();
                                    graphData.Name = name;
                                    // Uses the same last30Days start as the verification series,
                                    // so both halves of the stage share one window.
                                    graphData.Data = InsertEmptyData(last30Days, tempGetReverification);
                                    // The "Reverification" label must match across all nine
                                    // reverification blocks for those series to stack together.
                                    graphData.Stack = "Reverification";
                                    gd.Add(graphData);
                                }
                                #endregion

                                #region VR02
                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.New);
                                    // From here on, each region repeats the VR01 pair with a
                                    // different code string and StageName. The filter, window and
                                    // stack labels are the same throughout, so a change to one
                                    // rule has to be made in all eighteen queries.
                                    var tempGetVerification = verificationView[0].Where(w => w.VrMetricCode == "VR02" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Allocationdatetime.Date >= last30Days && w.Allocationdatetime.Date < filteredDateTime).OrderBy(o => o.Allocationdatetime.Date).GroupBy(g => g.Allocationdatetime.Date)
                                                 .Select(group => new EmptyData()
                                                 {
                                                     DateTime = group.Key,
                                                     Data = group.ToList().Count()
                                                 }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetVerification);
                                    graphData.Stack = "Verification";
                                    gd.Add(graphData);
                                }

                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.New);
                                    // The == comparison on VrMetricCode is an ordinal,
                                    // case-sensitive string match. A record coded "vr02" or padded
                                    // with spaces is counted in no series.
                                    var tempGetReverification = verificationView[0].Where(w => w.VrMetricCode == "VR02" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Reverifydatetime.Date >= last30Days && w.Reverifydatetime.Date < filteredDateTime).OrderBy(o => o.Reverifydatetime.Date).GroupBy(g => g.Reverifydatetime.Date)
                                                               .Select(group => new EmptyData()
                                                               {
                                                                   DateTime = group.Key,
                                                                   Data = group.ToList().Count()
                                                               }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetReverification);
                                    graphData.Stack = "Reverification";
                                    gd.Add(graphData);
                                }
                                #endregion

                                #region VR03
                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.FirstLineTuning);
                                    // Grouping on .Date drops the time of day, so records from any
                                    // hour of the same day fall into one bucket. For example, two
                                    // VR03 records allocated in the morning and the evening of day
                                    // D-1 give a single entry with Data 2.
                                    var tempGetVerification = verificationView[0].Where(w => w.VrMetricCode == "VR03" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Allocationdatetime.Date >= last30Days && w.Allocationdatetime.Date < filteredDateTime).OrderBy(o => o.Allocationdatetime.Date).GroupBy(g => g.Allocationdatetime.Date)
                                                 .Select(group => new EmptyData()
                                                 {
                                                     DateTime = group.Key,
                                                     Data = group.ToList().Count()
                                                 }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetVerification);
                                    graphData.Stack = "Verification";
                                    gd.Add(graphData);
                                }

                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.FirstLineTuning);
                                    var tempGetReverification = verificationView[0].Where(w => w.VrMetricCode == "VR03" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Reverifydatetime.Date >= last30Days && w.Reverifydatetime.Date < filteredDateTime).OrderBy(o => o.Reverifydatetime.Date).GroupBy(g => g.Reverifydatetime.Date)
                                                               .Select(group => new EmptyData()
                                                               {
                                                                   DateTime = group.Key,
                                                                   Data = group.ToList().Count()
                                                               }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetReverification);
                                    graphData.Stack = "Reverification";
                                    gd.Add(graphData);
                                }
                                #endregion

                                #region VR04
                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.SecondLineTuning);
                                    // Both sides of each bound comparison use .Date, and
                                    // last30Days is already a date, so the bounds never depend on
                                    // the current time of day.
                                    var tempGetVerification = verificationView[0].Where(w => w.VrMetricCode == "VR04" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Allocationdatetime.Date >= last30Days && w.Allocationdatetime.Date < filteredDateTime).OrderBy(o => o.Allocationdatetime.Date).GroupBy(g => g.Allocationdatetime.Date)
                                                 .Select(group => new EmptyData()
                                                 {
                                                     DateTime = group.Key,
                                                     Data = group.ToList().Count()
                                                 }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetVerification);
                                    graphData.Stack = "Verification";
                                    gd.Add(graphData);
                                }

                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.SecondLineTuning);
                                    var tempGetReverification = verificationView[0].Where(w => w.VrMetricCode == "VR04" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Reverifydatetime.Date >= last30Days && w.Reverifydatetime.Date < filteredDateTime).OrderBy(o => o.Reverifydatetime.Date).GroupBy(g => g.Reverifydatetime.Date)
                                                               .Select(group => new EmptyData()
                                                               {
                                                                   DateTime = group.Key,
                                                                   Data = group.ToList().Count()
                                                               }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetReverification);
                                    graphData.Stack = "Reverification";
                                    gd.Add(graphData);
                                }
                                #endregion

                                #region VR05
                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.TicketRaised);
                                    var tempGetVerification = verificationView[0].Where(w => w.VrMetricCode == "VR05" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Allocationdatetime.Date >= last30Days && w.Allocationdatetime.Date < filteredDateTime).OrderBy(o => o.Allocationdatetime.Date).GroupBy(g => g.Allocationdatetime.Date)
                                                 .Select(group => new EmptyData()
                                                 {
                                                     DateTime = group.Key,
                                                     Data = group.ToList().Count()
                                                 }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetVerification);
                                    graphData.Stack = "Verification";
                                    gd.Add(graphData);
                                }

                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.TicketRaised);
                                    // A record counts as reverification when either
                                    // ReverifyStartTimestamp or ReverificationFrequency is
                                    // positive. With both at zero or below, it stays in the
                                    // verification stack.
                                    var tempGetReverification = verificationView[0].Where(w => w.VrMetricCode == "VR05" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Reverifydatetime.Date >= last30Days && w.Reverifydatetime.Date < filteredDateTime).OrderBy(o => o.Reverifydatetime.Date).GroupBy(g => g.Reverifydatetime.Date)
                                                               .Select(group => new EmptyData()
                                                               {
                                                                   DateTime = group.Key,
                                                                   Data = group.ToList().Count()
                                                               }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetReverification);
                                    graphData.Stack = "Reverification";
                                    gd.Add(graphData);
                                }
                                #endregion

                                #region VR06
                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.Tuned);
                                    // Count on the group's list gives the number of records for
                                    // that day. It is always at least 1, because GroupBy emits no
                                    // empty groups.
                                    var tempGetVerification = verificationView[0].Where(w => w.VrMetricCode == "VR06" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Allocationdatetime.Date >= last30Days && w.Allocationdatetime.Date < filteredDateTime).OrderBy(o => o.Allocationdatetime.Date).GroupBy(g => g.Allocationdatetime.Date)
                                                 .Select(group => new EmptyData()
                                                 {
                                                     DateTime = group.Key,
                                                     Data = group.ToList().Count()
                                                 }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetVerification);
                                    graphData.Stack = "Verification";
                                    gd.Add(graphData);
                                }

                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.Tuned);
                                    var tempGetReverification = verificationView[0].Where(w => w.VrMetricCode == "VR06" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Reverifydatetime.Date >= last30Days && w.Reverifydatetime.Date < filteredDateTime).OrderBy(o => o.Reverifydatetime.Date).GroupBy(g => g.Reverifydatetime.Date)
                                                               .Select(group => new EmptyData()
                                                               {
                                                                   DateTime = group.Key,
                                                                   Data = group.ToList().Count()
                                                               }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetReverification);
                                    graphData.Stack = "Reverification";
                                    gd.Add(graphData);
                                }
                                #endregion

                                #region VR07
                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.Completed);
                                    var tempGetVerification = verificationView[0].Where(w => w.VrMetricCode == "VR07" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Allocationdatetime.Date >= last30Days && w.Allocationdatetime.Date < filteredDateTime).OrderBy(o => o.Allocationdatetime.Date).GroupBy(g => g.Allocationdatetime.Date)
                                                 .Select(group => new EmptyData()
                                                 {
                                                     DateTime = group.Key,
                                                     Data = group.ToList().Count()
                                                 }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetVerification);
                                    graphData.Stack = "Verification";
                                    gd.Add(graphData);
                                }

                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.Completed);
                                    var tempGetReverification = verificationView[0].Where(w => w.VrMetricCode == "VR07" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Reverifydatetime.Date >= last30Days && w.Reverifydatetime.Date < filteredDateTime).OrderBy(o => o.Reverifydatetime.Date).GroupBy(g => g.Reverifydatetime.Date)
                                                               .Select(group => new EmptyData()
                                                               {
                                                                   DateTime = group.Key,
                                                                   Data = group.ToList().Count()
                                                               }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetReverification);
                                    graphData.Stack = "Reverification";
                                    gd.Add(graphData);
                                }
                                #endregion

                                #region VR08
                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.ResellerToTune);
                                    // Each query enumerates verificationView[0] again in full, so
                                    // the record list is scanned eighteen times for each matched
                                    // dictionary.
                                    var tempGetVerification = verificationView[0].Where(w => w.VrMetricCode == "VR08" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Allocationdatetime.Date >= last30Days && w.Allocationdatetime.Date < filteredDateTime).OrderBy(o => o.Allocationdatetime.Date).GroupBy(g => g.Allocationdatetime.Date)
                                                 .Select(group => new EmptyData()
                                                 {
                                                     DateTime = group.Key,
                                                     Data = group.ToList().Count()
                                                 }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetVerification);
                                    graphData.Stack = "Verification";
                                    gd.Add(graphData);
                                }

                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.ResellerToTune);
                                    var tempGetReverification = verificationView[0].Where(w => w.VrMetricCode == "VR08" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Reverifydatetime.Date >= last30Days && w.Reverifydatetime.Date < filteredDateTime).OrderBy(o => o.Reverifydatetime.Date).GroupBy(g => g.Reverifydatetime.Date)
                                                               .Select(group => new EmptyData()
                                                               {
                                                                   DateTime = group.Key,
                                                                   Data = group.ToList().Count()
                                                               }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetReverification);
                                    graphData.Stack = "Reverification";
                                    gd.Add(graphData);
                                }
                                #endregion

                                #region VR09
                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.NoNeedToTune);
                                    // VR09 is the last code in metricList, and its pair completes
                                    // the set of 18 series for this dictionary.
                                    var tempGetVerification = verificationView[0].Where(w => w.VrMetricCode == "VR09" && !(w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Allocationdatetime.Date >= last30Days && w.Allocationdatetime.Date < filteredDateTime).OrderBy(o => o.Allocationdatetime.Date).GroupBy(g => g.Allocationdatetime.Date)
                                                 .Select(group => new EmptyData()
                                                 {
                                                     DateTime = group.Key,
                                                     Data = group.ToList().Count()
                                                 }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetVerification);
                                    graphData.Stack = "Verification";
                                    gd.Add(graphData);
                                }

                                {
                                    GraphData graphData = new GraphData();
                                    string name = VariableExtension.GetEnumDescription(StageName.NoNeedToTune);
                                    var tempGetReverification = verificationView[0].Where(w => w.VrMetricCode == "VR09" && (w.ReverifyStartTimestamp > 0 || w.ReverificationFrequency > 0) && w.Reverifydatetime.Date >= last30Days && w.Reverifydatetime.Date < filteredDateTime).OrderBy(o => o.Reverifydatetime.Date).GroupBy(g => g.Reverifydatetime.Date)
                                                               .Select(group => new EmptyData()
                                                               {
                                                                   DateTime = group.Key,
                                                                   Data = group.ToList().Count()
                                                               }).ToList();
                                    graphData.Name = name;
                                    graphData.Data = InsertEmptyData(last30Days, tempGetReverification);
                                    graphData.Stack = "Reverification";
                                    gd.Add(graphData);
                                }
                                #endregion

                                // This break leaves only the switch. The loop goes on to the
                                // dictionary's remaining keys and then to the next dictionary.
                                break;
                        }
                    }
                }

                // Reached only when no step threw. Data without any "VerificationView" key yields
                // an empty list here rather than leaving Data unset.
                rspn.Data = gd;
            }

            catch (Exception e)
            {
                // Any exception from the service call, the JSON conversions, the index or the
                // queries ends up here, and nothing collected in gd is returned.
                rspn.Status = 500;
                // e.ToString() puts the exception type, message and stack trace into the response
                // Error.
                rspn.Error = e.ToString();
            }
            // Single exit for both paths, so exceptions raised inside the try block do not reach
            // the caller.
            return rspn;
        }
    }
}
