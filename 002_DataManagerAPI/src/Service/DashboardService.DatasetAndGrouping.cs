using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    public partial class DashboardService
    {
        private const string DatasetCube = "company_dataset";

        /// <summary>
        /// The datasets (cubes) the company may chart, each with its metrics, from the Cube.js cube company_dataset.
        /// </summary>
        public ApiResponse GetDataset(long companyId)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                var dimensions = new List<string>
                {
                    DatasetCube + ".CompanyId", DatasetCube + ".DatasetCode", DatasetCube + ".DatasetName",
                    DatasetCube + ".MetricCode", DatasetCube + ".MetricName"
                };
                var filters = new List<object>
                {
                    new { member = DatasetCube + ".CompanyId", @operator = "equals", values = new List<string> { companyId.ToString() } }
                };
                var response = CallCubeJsAPI("", true, DatasetCube, dimensions, new List<string>(), filters, new List<object>());
                JToken rows = JsonConvert.DeserializeObject<JToken>(response.Content)["results"][0]["data"];
                apiResponse.Status = 200;
                apiResponse.Message = "OK";
                apiResponse.Data = rows.GroupBy(g => new
                {
                    DatasetCode = (string)IsNullOrEmptyWithDefaultValue<string>("DatasetCode", g, DatasetCube),
                    DatasetName = (string)IsNullOrEmptyWithDefaultValue<string>("DatasetName", g, DatasetCube)
                }).Select(s => new DatasetVM
                {
                    DatasetCode = s.Key.DatasetCode,
                    DatasetName = s.Key.DatasetName,
                    Metric = s.Select(m => new DatasetMetricVM
                    {
                        MetricCode = IsNullOrEmptyWithDefaultValue<string>("MetricCode", m, DatasetCube),
                        MetricName = IsNullOrEmptyWithDefaultValue<string>("MetricName", m, DatasetCube)
                    }).Where(w => !w.MetricCode.IsNullOrEmpty()).OrderBy(o => o.MetricCode).ToList()
                }).OrderBy(o => o.DatasetCode).ToList();
            }
            catch (Exception ex)
            {
                apiResponse.Status = 500;
                apiResponse.Error = ex.Message;
                apiResponse.Message = Utility.ProcessExceptionDetails(ex);
            }
            return apiResponse;
        }

        /// <summary>
        /// Sums the rows of one date range per x-axis slot. TempData holds the slot's label as LoadTimeSeriesComparisonData
        /// names it, counted from the start of the range: "Day 1", "Week 1", "Month 1", "Quarter 1", "Year 1", or the hour
        /// ("09:00").
        /// </summary>
        public static List<ChartData> GroupChartData(List<ChartData> data, DateTime startDate, DateTime endDate, string timeInterval)
        {
            var metrics = typeof(ChartData).GetProperties().Where(w => w.PropertyType == typeof(double)).ToList();
            int firstQuarterMonth = ((startDate.Month + 2) / 3 - 1) * 3 + 1;
            return data.Where(w => timeInterval == "hour" || (w.Time >= startDate && w.Time <= endDate)).GroupBy(row =>
            {
                int months = (row.Time.Year - startDate.Year) * 12 + row.Time.Month;
                switch (timeInterval)
                {
                    case "quarter":
                        return $"Quarter {(months - firstQuarterMonth) / 3 + 1}";
                    case "month":
                        return $"Month {months - startDate.Month + 1}";
                    case "week":
                        return $"Week {(row.Time.Date - startDate.Date).Days / 7 + 1}";
                    case "day":
                        return $"Day {(row.Time.Date - startDate.Date).Days + 1}";
                    case "hour":
                        return row.Time.ToString("HH:00");
                    default:
                        return $"Year {row.Time.Year - startDate.Year + 1}";
                }
            }).Select(group =>
            {
                var chartData = new ChartData { TempData = group.Key, Time = group.Min(m => m.Time), ResponseIndex = group.First().ResponseIndex };
                metrics.ForEach(metric => metric.SetValue(chartData, metric.Name == nameof(ChartData.PSO05_T2)
                    ? group.Max(m => (double)metric.GetValue(m))
                    : group.Sum(m => (double)metric.GetValue(m))));
                return chartData;
            }).OrderBy(o => o.Time).ToList();
        }
    }
}
