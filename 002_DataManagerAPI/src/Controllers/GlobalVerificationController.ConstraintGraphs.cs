/*
 * Builds per-retailer stacked graph data from two pulled metric result sets: VR19 verification
 * rows kept only when their device profile has a Category other than 1 or 2, and VR16 health-check
 * rows whose Serial values mark outstanding tuning. Both graph methods count rows per
 * DeviceProfileId in two ways, as Auditstage 8 rows and as rows whose Serial is in the VR16 list.
 * They add the two counts per profile to order the x-axis from largest to smallest, and pass each
 * count dictionary with that ordering to GenerateGraphData. The second method applies the same
 * steps only to allocations in the last six months. Two helpers turn dated values into a daily
 * series padded with zeros, and split rows into three age buckets by days since allocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using DataManagerAPI.Service;
using Newtonsoft.Json;
using System.Data;
using Newtonsoft.Json.Linq;
using DataManagerAPI.EnumItem;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using RestSharp;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;
namespace DataManagerAPI.Controllers
{
    public partial class GlobalVerificationController : ControllerBase
    {
        public ApiResponse ConstraintGraph()
        {
            var apiResponse = new ApiResponse();
            try
            {
                var methodCodes = new List<MetricCode>
                {
                    MetricCode.VR19, MetricCode.VR16
                };
                // Both metric codes are pulled in one call. Data is re-serialized below into a
                // list of dictionaries keyed by metric code, which the switch dispatches on.
                var responseData = globalVerificationService.PullData(methodCodes, DateOfConcern.AllocationDateTime);

                var deviceProfileList = globalVerificationService.GetDeviceProfileList();

                var jsonDatas = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(JsonConvert.SerializeObject(responseData.Data));

                List<VerificationViewVM> dataList = new List<VerificationViewVM>();
                List<VerificationViewVM> dataListFinal = new List<VerificationViewVM>();
                List<CounterHealthChecks> healthCheckList = new List<CounterHealthChecks>();
                List<string> Serial = new List<string>();
                List<string> retailers = new List<string>();
                // Only these profiles count as retailers. They filter the VR19 rows and supply the
                // x-axis names.
                List<DeviceProfileVM> retaildeviceProfileList = deviceProfileList.Where(w => w.Category != 1 && w.Category != 2).ToList();
                var graphDataWithXAxis = new GraphDataWithXAxis();
                List<GraphData> data = new List<GraphData>();
                foreach (var jsonData in jsonDatas)
                {
                    foreach (string key in jsonData.Keys)

                    {
                        switch (key)
                        {
                            case "VR19":
                                // Every value of this dictionary is serialized and only the first
                                // is kept, so this relies on the VR19 entry being the dictionary's
                                // first value.
                                var method1Name = jsonData.Select(s => s.Value).ToList();
                                var listData = JsonConvert.DeserializeObject<List<List<VerificationViewVM>>>(JsonConvert.SerializeObject(method1Name));
                                dataList = listData[0];
                                foreach (var item in dataList)
                                {
                                    foreach (var deviceProfile in retaildeviceProfileList)
                                    {
                                        // A row is added once per matching profile, so a
                                        // ProfileKey shared by two retail profiles would count its
                                        // rows twice. dataListFinal accumulates across
                                        // dictionaries, while dataList is replaced each time.
                                        if (item.DeviceProfileId == deviceProfile.ProfileKey)
                                        {
                                            dataListFinal.Add(item);
                                        }
                                    }
                                }
                                break;
                            case "VR16":
                                var method2Name = jsonData.Select(s => s.Value).ToList();
                                var listData2 = JsonConvert.DeserializeObject<List<List<CounterHealthChecks>>>(JsonConvert.SerializeObject(method2Name));
                                healthCheckList = listData2[0];
                                // Serial is replaced rather than appended, so if VR16 appeared in
                                // several dictionaries only the last one would be used.
                                Serial = healthCheckList.Select(s => s.Serial).ToList();
                                break;
                        }

                    }
                }

                // Example: three stage-8 rows for profile A and one for B give {A:3, B:1}.
                // Profiles with no stage-8 rows have no key at all.
                var completeds = dataListFinal.Where(w => w.Auditstage == 8).ToList()
                    .GroupBy(g => g.DeviceProfileId).ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());

                // A row can count in both dictionaries when it is at stage 8 and its Serial is
                // also in the VR16 list.
                var outstandingTunings = dataListFinal.Where(w => Serial.Contains(w.Serial)).ToList()
                    .GroupBy(g => g.DeviceProfileId).ToDictionary(d => d.Key.ToString(), d => d.ToList().Count());

                List<Dictionary<string, int>> dictionaryList = new List<Dictionary<string, int>>();
                dictionaryList.Add(completeds);
                dictionaryList.Add(outstandingTunings);
                // Combines both series into one total per profile and sorts by it. Example: {A:3,
                // B:1} and {A:2, C:4} give A:5, C:4, B:1, so the x-axis order is A, C, B.
                var aggregatedResult = dictionaryList
    .SelectMany(d => d) // Flatten the list of dictionaries into a sequence of key-value pairs
    .GroupBy(kvp => kvp.Key) // Group the key-value pairs by key
    .Select(g => new { Key = g.Key, Value = g.Sum(kvp => kvp.Value) })
    .ToDictionary(x => x.Key, x => x.Value)
    .OrderByDescending(x => x.Value)
    .ToList();
                var keyList = aggregatedResult.Select(s => s.Key).ToList();

                // Names are added in aggregatedResult order, so xAxis stays aligned with the graph
                // ordering only while each key matches exactly one retail profile. Every key came
                // from a matched row, so it matches at least one.
                foreach (var key in keyList)
                {
                    foreach (var retaildeviceProfile in retaildeviceProfileList)
                    {
                        if (key == retaildeviceProfile.ProfileKey)
                        {
                            retailers.Add(retaildeviceProfile.ProfileName);
                        }
                    }
                }
                // Each series is built from its own counts but with the shared combined ordering,
                // so both line up on the same x-axis. The series names are set after the call
                // returns.
                var list2 = globalVerificationService.GenerateGraphData(completeds, aggregatedResult, "", "");
                var list = globalVerificationService.GenerateGraphData(outstandingTunings, aggregatedResult, "", "");
                list2.Name = "Completed";
                list.Name = "Outstanding Tuning";
                data.Add(list2);
                data.Add(list);
                graphDataWithXAxis.xAxis = retailers;
                graphDataWithXAxis.Data = data;
                apiResponse.Data = graphDataWithXAxis;
            }

            catch (Exception ex)
            {
                // Any failure in the steps above ends here. Data is left unset, and the full
                // exception text is returned in Error.
                apiResponse.Status = 500;
                apiResponse.Error = ex.ToString();

            }
            return apiResponse;

        }

        public ApiResponse DeviceAllocatedinLast6MonthswithConstraints()
        {
            var apiResponse = new ApiResponse();
            try
            {
                var methodCodes = new List<MetricCode>
                {
                     MetricCode.VR19, MetricCode.VR16
                };

                var responseData = globalVerificationService.PullData(methodCodes, DateOfConcern.AllocationDateTime);

                var deviceProfileList = globalVerificationService.GetDeviceProfileList();

                var jsonDatas = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(JsonConvert.SerializeObject(responseData.Data));

                List<VerificationViewVM> dataList = new List<VerificationViewVM>();
                List<VerificationViewVM> dataListFinal = new List<VerificationViewVM>();
                List<CounterHealthChecks> healthCheckList = new List<CounterHealthChecks>();
                List<string> Serial = new List<string>();
                List<string> retailers = new List<string>();
                List<DeviceProfileVM> retaildeviceProfileList = deviceProfileList.Where(w => w.Category != 1 && w.Category != 2).ToList();
                // The window runs from six months before today, inclusive, up to but excluding
                // today, so rows allocated today are left out. AddMonths clamps to the end of a
                // shorter month, so a start on day 31 can land on the 28th, 29th or 30th.
                var filteredDateTime = DateTime.Now.Date;
                var last6months = filteredDateTime.AddMonths(-6).Date;
                var graphDataWithXAxis = new GraphDataWithXAxis();
                List<string> Label = new List<string>();
                List<GraphData> data1 = new List<GraphData>();

                foreach (var jsonData in jsonDatas)
                {
                    foreach (string key in jsonData.Keys)

                    {
                        switch (key)
                        {
                            case "VR19":
                                var method1Name = jsonData.Select(s => s.Value).ToList();
                                var listData = JsonConvert.DeserializeObject<List<List<VerificationViewVM>>>(JsonConvert.SerializeObject(method1Name));
                                dataList = listData[0];
                                foreach (var item in dataList)
                                {
                                    foreach (var deviceProfile in retaildeviceProfileList)
                                    {
                                        if (item.DeviceProfileId == deviceProfile.ProfileKey)
                                        {
                                            dataListFinal.Add(item);
                                        }
                                    }
                                }
                                break;
                            case "VR16":
                                var method2Name = jsonData.Select(s => s.Value).ToList();
                                var listData2 = JsonConvert.DeserializeObject<List<List<CounterHealthChecks>>>(JsonConvert.SerializeObject(method2Name));
                                healthCheckList = listData2[0];
                                Serial = healthCheckList.Select(s => s.Serial).ToList();
                                break;
                        }

                    }
                }

                // Key?.ToString() turns a null DeviceProfileId into a null key. ToDictionary
                // rejects that key, and the exception falls through to the catch below.
                var completeds = dataListFinal.Where(w => w.Auditstage == 8 && (w.Allocationdatetime.Date >= last6months && w.Allocationdatetime.Date < filteredDateTime)).ToList()
                    .GroupBy(g => g.DeviceProfileId).ToDictionary(d => d.Key?.ToString(), d => d.ToList().Count());

                var outstandingTunings = dataListFinal.Where(w => Serial.Contains(w.Serial) && (w.Allocationdatetime.Date >= last6months && w.Allocationdatetime.Date < filteredDateTime)).ToList()
                    .GroupBy(g => g.DeviceProfileId).ToDictionary(d => d.Key?.ToString(), d => d.ToList().Count());

                List<Dictionary<string, int>> dictionaryList = new List<Dictionary<string, int>>();
                dictionaryList.Add(completeds);
                dictionaryList.Add(outstandingTunings);
                var result = dictionaryList
    .SelectMany(d => d) // Flatten the list of dictionaries into a sequence of key-value pairs
    .GroupBy(kvp => kvp.Key) // Group the key-value pairs by key
    .Select(g => new { Key = g.Key, Value = g.Sum(kvp => kvp.Value) })
    .ToDictionary(x => x.Key, x => x.Value)
    .OrderByDescending(x => x.Value)
    .ToList();
                // The series are built before the x-axis names, unlike in ConstraintGraph. Order
                // does not matter here because both steps only read result.
                var list2 = globalVerificationService.GenerateGraphData(completeds, result, "", "");
                var list = globalVerificationService.GenerateGraphData(outstandingTunings, result, "", "");
                list2.Name = "Completed";
                list.Name = "Outstanding Tuning";
                var keyList = result.Select(s => s.Key).ToList();



                foreach (var key in keyList)
                {
                    foreach (var retaildeviceProfile in retaildeviceProfileList)
                    {
                        if (key == retaildeviceProfile.ProfileKey)
                        {
                            retailers.Add(retaildeviceProfile.ProfileName);
                        }
                    }
                }
                data1.Add(list2);
                data1.Add(list);
                graphDataWithXAxis.xAxis = retailers;
                graphDataWithXAxis.Data = data1;
                apiResponse.Data = graphDataWithXAxis;
            }

            catch (Exception ex)
            {
                apiResponse.Status = 500;
                apiResponse.Error = ex.ToString();

            }
            return apiResponse;



        }


        /// <summary>
        /// Returns one value per day from startDate's date up to yesterday, with 0 for days that
        /// have no entry. Example: a start three days before today gives three values. A start of
        /// today or later gives an empty list.
        /// </summary>
        public List<int> InsertEmptyData(DateTime startDate, List<EmptyData> data)
        {
            var End = DateTime.Now.Date;
            List<int> data1 = new List<int>();

            for (DateTime d = startDate.Date; d < End; d = d.AddDays(1))
            {
                // Matching uses exact DateTime equality, so an entry only matches if its time of
                // day is midnight. When several entries share a day, the first one wins.
                var emptyData = data.Where(w => w.DateTime == d).ToList();
                if (emptyData.Count() > 0)
                {
                    data1.Add(emptyData[0].Data);

                }
                else
                {
                    data1.Add(0);
                }
            }
            return data1;
        }

        /// <summary>
        /// Always returns three counts in this order: under 4 days, 4 to under 8 days, and 8 or
        /// more days since allocation. Fractional days are compared, so 5.5 days falls in the
        /// middle bucket.
        /// </summary>
        public List<int> GroupData(List<VerificationView> dataList)
        {
            List<int> internalData = new List<int>();
            // A future allocation time gives a negative span, which counts in the first bucket.
            // DateTime.Now is read again for each row and each comparison.
            var stillActiveData = dataList.Where(s => (DateTime.Now - s.Allocationdatetime).TotalDays < 4).ToList().Count();
            var closeToSuspensionData = dataList.Where(s => (DateTime.Now - s.Allocationdatetime).TotalDays >= 4 && (DateTime.Now - s.Allocationdatetime).TotalDays < 8).ToList().Count();
            var suspendedData = dataList.Where(s => (DateTime.Now - s.Allocationdatetime).TotalDays >= 8).ToList().Count();
            internalData.Add(stillActiveData);
            internalData.Add(closeToSuspensionData);
            internalData.Add(suspendedData);

            return internalData;

        }
    }
}
