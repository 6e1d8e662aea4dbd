/*
 * Turns a chart query response into a flat list of ChartData rows. GetChartDataList passes its
 * query arguments to CallCubeJsAPI and parses the response body as JSON. It then walks every entry
 * of the top-level "results" array and every row in that entry's "data" array. Each row becomes
 * one ChartData, with each property read through IsNullOrEmptyWithDefaultValue under the same
 * cubeSchema. Rows keep the order of the response, and ResponseIndex records which result each row
 * came from.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Transactions;
using DataManagerAPI.ViewModels;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

using DataManagerAPI.Models;

namespace DataManagerAPI.Service
{
    public partial class DashboardService
    {
        #region Get Chart Data
        /// <summary>
        /// Flattens every result set of one query into a single list, so a caller with several
        /// result sets tells them apart only by ResponseIndex.
        /// </summary>
        public static List<ChartData> GetChartDataList(string encryptedAToken, bool bypassToken, string cubeSchema, object dimensions, object measures, object filters, object timeDimensions)
        {
            // All of the query arguments go straight through to CallCubeJsAPI, and only the
            // Content string of the response it returns is read below.
            IRestResponse response = CallCubeJsAPI(encryptedAToken, bypassToken, cubeSchema, dimensions, measures, filters, timeDimensions);

            // Rows are appended in response order: every row of result 0 first, then every row of
            // result 1, and so on.
            var data = new List<ChartData>();

            // The body must be a JSON object with a "results" array; if it is not, the indexing or
            // Count here throws before any row is built. An empty array gives a result count of 0,
            // and the method then returns an empty list.
            var resultLength = JsonConvert.DeserializeObject<JToken>(response.Content)["results"].Count();

            // j becomes each row's ResponseIndex. For example, two results with 3 and 2 rows give
            // 5 items, with indexes 0, 0, 0, 1, 1.
            for (int j = 0; j < resultLength; j++)
            {
                // Takes the "data" array of the j-th result, where each element is one row object
                // holding the requested fields.
                var dataset = JsonConvert.DeserializeObject<JToken>(response.Content)["results"][j]["data"];
                // Count on a JToken counts its children, so for a JSON array it is the number of
                // rows, and an empty array adds nothing for this j.
                var datasetLength = dataset.Count();

                // i picks the row inside the current result, and every property of the new item is
                // read from that same row.
                for (int i = 0; i < datasetLength; i++)
                {
                    // Every property is filled by passing its own name as the JSON key, along with
                    // the row and cubeSchema. The type argument matches the property: string for
                    // ids, names, flags and date labels, double for the numeric measures, and
                    // DateTime for Time. Adding a field to ChartData therefore needs a new line
                    // here with the same key and a matching type.
                    data.Add(new ChartData
                    {
                        ResponseIndex = j,
                        AreaId = IsNullOrEmptyWithDefaultValue<string>("AreaId", dataset[i], cubeSchema),
                        AreaName = IsNullOrEmptyWithDefaultValue<string>("AreaName", dataset[i], cubeSchema),
                        AreaGroupId = IsNullOrEmptyWithDefaultValue<string>("AreaGroupId", dataset[i], cubeSchema),
                        AreaGroupName = IsNullOrEmptyWithDefaultValue<string>("AreaGroupName", dataset[i], cubeSchema),
                        BranchId = IsNullOrEmptyWithDefaultValue<string>("BranchId", dataset[i], cubeSchema),
                        BranchName = IsNullOrEmptyWithDefaultValue<string>("BranchName", dataset[i], cubeSchema),
                        CompanyId = IsNullOrEmptyWithDefaultValue<string>("CompanyId", dataset[i], cubeSchema),
                        CompanyName = IsNullOrEmptyWithDefaultValue<string>("CompanyName", dataset[i], cubeSchema),
                        PFC01 = IsNullOrEmptyWithDefaultValue<double>("PFC01", dataset[i], cubeSchema),
                        PFC01_1 = IsNullOrEmptyWithDefaultValue<double>("PFC01_1", dataset[i], cubeSchema),
                        PFC01_11 = IsNullOrEmptyWithDefaultValue<double>("PFC01_11", dataset[i], cubeSchema),
                        PFC01_12 = IsNullOrEmptyWithDefaultValue<double>("PFC01_12", dataset[i], cubeSchema),
                        PFC01_21 = IsNullOrEmptyWithDefaultValue<double>("PFC01_21", dataset[i], cubeSchema),
                        PFC02 = IsNullOrEmptyWithDefaultValue<double>("PFC02", dataset[i], cubeSchema),
                        PFC02_1 = IsNullOrEmptyWithDefaultValue<double>("PFC02_1", dataset[i], cubeSchema),
                        PFC02_11 = IsNullOrEmptyWithDefaultValue<double>("PFC02_11", dataset[i], cubeSchema),
                        PFC02_12 = IsNullOrEmptyWithDefaultValue<double>("PFC02_12", dataset[i], cubeSchema),
                        PFC02_21 = IsNullOrEmptyWithDefaultValue<double>("PFC02_21", dataset[i], cubeSchema),
                        SFC03_1 = IsNullOrEmptyWithDefaultValue<double>("SFC03_1", dataset[i], cubeSchema),
                        PFC05 = IsNullOrEmptyWithDefaultValue<double>("PFC05", dataset[i], cubeSchema),
                        PFC05_11 = IsNullOrEmptyWithDefaultValue<double>("PFC05_11", dataset[i], cubeSchema),
                        PSO01 = IsNullOrEmptyWithDefaultValue<double>("PSO01", dataset[i], cubeSchema),
                        PSO01_1 = IsNullOrEmptyWithDefaultValue<double>("PSO01_1", dataset[i], cubeSchema),
                        PSO01_11 = IsNullOrEmptyWithDefaultValue<double>("PSO01_11", dataset[i], cubeSchema),
                        PSO01_12 = IsNullOrEmptyWithDefaultValue<double>("PSO01_12", dataset[i], cubeSchema),
                        PSO01_21 = IsNullOrEmptyWithDefaultValue<double>("PSO01_21", dataset[i], cubeSchema),
                        PSO05_1 = IsNullOrEmptyWithDefaultValue<double>("PSO05_1", dataset[i], cubeSchema),
                        PSO05_11 = IsNullOrEmptyWithDefaultValue<double>("PSO05_11", dataset[i], cubeSchema),
                        PSO05_12 = IsNullOrEmptyWithDefaultValue<double>("PSO05_12", dataset[i], cubeSchema),
                        PSO05_21 = IsNullOrEmptyWithDefaultValue<double>("PSO05_21", dataset[i], cubeSchema),
                        PSO05 = IsNullOrEmptyWithDefaultValue<double>("PSO05", dataset[i], cubeSchema),
                        PSO05_T2 = IsNullOrEmptyWithDefaultValue<double>("PSO05_T2", dataset[i], cubeSchema),
                        SSO02 = IsNullOrEmptyWithDefaultValue<double>("SSO02", dataset[i], cubeSchema),
                        PSO08 = IsNullOrEmptyWithDefaultValue<double>("PSO08", dataset[i], cubeSchema),
                        SSU02 = IsNullOrEmptyWithDefaultValue<double>("SSU02", dataset[i], cubeSchema),
                        SSU03 = IsNullOrEmptyWithDefaultValue<double>("SSU03", dataset[i], cubeSchema),
                        SSU06 = IsNullOrEmptyWithDefaultValue<double>("SSU06", dataset[i], cubeSchema),
                        SSU01 = IsNullOrEmptyWithDefaultValue<double>("SSU01", dataset[i], cubeSchema),
                        OccupiedSpaceCount = IsNullOrEmptyWithDefaultValue<double>("OccupiedSpaceCount", dataset[i], cubeSchema),
                        SpaceCount = IsNullOrEmptyWithDefaultValue<double>("SpaceCount", dataset[i], cubeSchema),
                        SSU05 = IsNullOrEmptyWithDefaultValue<double>("SSU05", dataset[i], cubeSchema),
                        FullyOccupiedDuration = IsNullOrEmptyWithDefaultValue<double>("FullyOccupiedDuration", dataset[i], cubeSchema),
                        Duration = IsNullOrEmptyWithDefaultValue<double>("Duration", dataset[i], cubeSchema),

                        IsOperating = IsNullOrEmptyWithDefaultValue<string>("IsOperating", dataset[i], cubeSchema),
                        IsSpecialOp = IsNullOrEmptyWithDefaultValue<string>("IsSpecialOp", dataset[i], cubeSchema),
                        IsWeekday = IsNullOrEmptyWithDefaultValue<string>("IsWeekday", dataset[i], cubeSchema),
                        OperateDate = IsNullOrEmptyWithDefaultValue<string>("OperateDate", dataset[i], cubeSchema),
                        Time = IsNullOrEmptyWithDefaultValue<DateTime>("Time", dataset[i], cubeSchema),
                        Week = IsNullOrEmptyWithDefaultValue<string>("Week", dataset[i], cubeSchema),
                        Year = IsNullOrEmptyWithDefaultValue<string>("Year", dataset[i], cubeSchema),
                        YearQuarter = IsNullOrEmptyWithDefaultValue<string>("YearQuarter", dataset[i], cubeSchema),
                        YearMonth = IsNullOrEmptyWithDefaultValue<string>("YearMonth", dataset[i], cubeSchema),
                        YearMonthWeek = IsNullOrEmptyWithDefaultValue<string>("YearMonthWeek", dataset[i], cubeSchema),
                        YearMonthDay = IsNullOrEmptyWithDefaultValue<string>("YearMonthDay", dataset[i], cubeSchema)
                    });
                }
            }

            // ToList copies the finished list, so the caller gets a new List instance holding the
            // same items in the same order.
            return data.ToList();
        }
        #endregion
    }
}
