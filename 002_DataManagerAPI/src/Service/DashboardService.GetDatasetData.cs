/*
 * Queries a reporting API and flattens its JSON reply into one flat list of DatasetData rows for
 * the dashboard. The raw response from CallCubeJsAPI is read as a JSON object whose "results"
 * array holds one entry per query series, and each entry's "data" array holds the rows. Every row
 * becomes one DatasetData, tagged with the index of the result it came from and the matching
 * caption from seriesString. Each column is read through IsNullOrEmptyWithDefaultValue by name,
 * together with cubeSchema, so the request's schema and the column names used here have to agree.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using RestSharp;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace DataManagerAPI.Service
{
	public partial class DashboardService
	{
        //Calls cube.js api
        public static List<DatasetData> GetDatasetData(
            string encryptedAToken
            , bool bypassToken
            , string cubeSchema
            , dynamic dimensions
            , dynamic measures
            , dynamic filters
            , dynamic timeDimensions
            , List<string> seriesString
            )
        {
            // All query shaping (schema, dimensions, measures, filters, time dimensions) and the
            // token handling are passed through unchanged, so the shape of the reply depends
            // wholly on these arguments.
            IRestResponse response = CallCubeJsAPI(encryptedAToken, bypassToken, cubeSchema, dimensions, measures, filters, timeDimensions);
            // Rows from every result are appended here in result order, then row order, so one
            // list carries all series.
            List<DatasetData> dataList = new List<DatasetData>();

            //for response loop
            int responseCount = JsonConvert.DeserializeObject<JToken>(response.Content)[@"results"].Count();
            // The count comes from the "results" array of the parsed content. If that key is
            // absent, the indexer yields null and LINQ's Count() throws ArgumentNullException
            // instead of returning an empty list. An empty array gives a count of zero and an
            // empty list.
            for (int responseIndex = 0; responseIndex < responseCount; responseIndex++)
            {
                // The content is parsed again for each result, and only the "data" array of the
                // current result is kept as the source of its rows.
                JToken responseData = JsonConvert.DeserializeObject<JToken>(response.Content)[@"results"][responseIndex][@"data"];
                // A result whose data array is empty adds no rows, but its series caption is still
                // consumed by index for the next result.
                int responseDataCount = responseData.Count();

                // Row order inside a result is kept as the API returned it, so any time ordering
                // set by the query carries through to the list.
                for (int responseDataIndex = 0; responseDataIndex < responseDataCount; responseDataIndex++)
                {
                    // Series is looked up by position, so seriesString must have at least as many
                    // entries as "results". Otherwise seriesString[responseIndex] throws
                    // ArgumentOutOfRangeException. The generic argument sets each column's target
                    // type: Int64 for ids, string for names and date labels, int for the flags and
                    // counts, double for the measures and DateTime for Time. For example, two
                    // results with 3 and 1 rows give 4 items with ResponseIndex 0, 0, 0, 1. The
                    // first three get seriesString[0] and the last gets seriesString[1].
                    dataList.Add(new DatasetData()
                    {
                        ResponseIndex = responseIndex,
                        Series = seriesString[responseIndex],
                        AreaId = IsNullOrEmptyWithDefaultValue<System.Int64>("AreaId", responseData[responseDataIndex], cubeSchema),
                        AreaName = IsNullOrEmptyWithDefaultValue<String>("AreaName", responseData[responseDataIndex], cubeSchema),
                        AreaGroupId = IsNullOrEmptyWithDefaultValue<System.Int64>("AreaGroupId", responseData[responseDataIndex], cubeSchema),
                        AreaGroupName = IsNullOrEmptyWithDefaultValue<String>("AreaGroupName", responseData[responseDataIndex], cubeSchema),
                        BranchId = IsNullOrEmptyWithDefaultValue<System.Int64>("BranchId", responseData[responseDataIndex], cubeSchema),
                        BranchName = IsNullOrEmptyWithDefaultValue<String>("BranchName", responseData[responseDataIndex], cubeSchema),
                        SiteGroupId = IsNullOrEmptyWithDefaultValue<System.Int64>("SiteGroupId", responseData[responseDataIndex], cubeSchema),
                        SiteGroupName = IsNullOrEmptyWithDefaultValue<String>("SiteGroupName", responseData[responseDataIndex], cubeSchema),
                        CompanyId = IsNullOrEmptyWithDefaultValue<System.Int64>("CompanyId", responseData[responseDataIndex], cubeSchema),
                        CompanyName = IsNullOrEmptyWithDefaultValue<String>("CompanyName", responseData[responseDataIndex], cubeSchema),

                        PFC01_11 = IsNullOrEmptyWithDefaultValue<int>("PFC01_11", responseData[responseDataIndex], cubeSchema),
                        PFC02_11 = IsNullOrEmptyWithDefaultValue<int>("PFC02_11", responseData[responseDataIndex], cubeSchema),
                        PFC01_3001 = IsNullOrEmptyWithDefaultValue<int>("PFC01_3001", responseData[responseDataIndex], cubeSchema),
                        PFC01_5001 = IsNullOrEmptyWithDefaultValue<int>("PFC01_5001", responseData[responseDataIndex], cubeSchema),
                        SFC04_11 = IsNullOrEmptyWithDefaultValue<int>("SFC04_11", responseData[responseDataIndex], cubeSchema),
                        PFC05 = IsNullOrEmptyWithDefaultValue<int>("PFC05", responseData[responseDataIndex], cubeSchema),
                        PFC21 = IsNullOrEmptyWithDefaultValue<int>("PFC21", responseData[responseDataIndex], cubeSchema),
                        PFC22 = IsNullOrEmptyWithDefaultValue<int>("PFC22", responseData[responseDataIndex], cubeSchema),
                        PWA01 = IsNullOrEmptyWithDefaultValue<double>("PWA01", responseData[responseDataIndex], cubeSchema),
                        SWA02 = IsNullOrEmptyWithDefaultValue<double>("SWA02", responseData[responseDataIndex], cubeSchema),
                        PWA03 = IsNullOrEmptyWithDefaultValue<double>("PWA03", responseData[responseDataIndex], cubeSchema),
                        PFC27 = IsNullOrEmptyWithDefaultValue<double>("PFC27", responseData[responseDataIndex], cubeSchema),
                        PFH05 = IsNullOrEmptyWithDefaultValue<double>("PFH05", responseData[responseDataIndex], cubeSchema),
                        SWA04 = IsNullOrEmptyWithDefaultValue<double>("SWA04", responseData[responseDataIndex], cubeSchema),
                        SWA05 = IsNullOrEmptyWithDefaultValue<double>("SWA05", responseData[responseDataIndex], cubeSchema),
                        SWA06 = IsNullOrEmptyWithDefaultValue<double>("SWA06", responseData[responseDataIndex], cubeSchema),
                        SWA07 = IsNullOrEmptyWithDefaultValue<double>("SWA07", responseData[responseDataIndex], cubeSchema),
                        
                        PFC07 = IsNullOrEmptyWithDefaultValue<double>("PFC07", responseData[responseDataIndex], cubeSchema),
                        PFC08 = IsNullOrEmptyWithDefaultValue<double>("PFC08", responseData[responseDataIndex], cubeSchema),
                        SFC09 = IsNullOrEmptyWithDefaultValue<double>("SFC09", responseData[responseDataIndex], cubeSchema),

                        IsOperating = IsNullOrEmptyWithDefaultValue<int>("IsOperating", responseData[responseDataIndex], cubeSchema),
                        IsWeekDay = IsNullOrEmptyWithDefaultValue<int>("IsWeekDay", responseData[responseDataIndex], cubeSchema),
                        IsPublicHoliday = IsNullOrEmptyWithDefaultValue<int>("IsPublicHoliday", responseData[responseDataIndex], cubeSchema),
                        Time = IsNullOrEmptyWithDefaultValue<DateTime>("Time", responseData[responseDataIndex], cubeSchema),
                        DateString = IsNullOrEmptyWithDefaultValue<String>("DateString", responseData[responseDataIndex], cubeSchema),
                        DateStringSequence = IsNullOrEmptyWithDefaultValue<String>("DateStringSequence", responseData[responseDataIndex], cubeSchema),
                        DayNumber = IsNullOrEmptyWithDefaultValue<int>("DayNumber", responseData[responseDataIndex], cubeSchema),
                        DayShortMonthName = IsNullOrEmptyWithDefaultValue<String>("DayShortMonthName", responseData[responseDataIndex], cubeSchema),
                        DayShortMonthNameSequence = IsNullOrEmptyWithDefaultValue<String>("DayShortMonthNameSequence", responseData[responseDataIndex], cubeSchema),
                        WeekNumber = IsNullOrEmptyWithDefaultValue<string>("WeekNumber", responseData[responseDataIndex], cubeSchema),
                        ShortMonthName = IsNullOrEmptyWithDefaultValue<string>("ShortMonthName", responseData[responseDataIndex], cubeSchema),
                        ShortMonthNameSequence = IsNullOrEmptyWithDefaultValue<string>("ShortMonthNameSequence", responseData[responseDataIndex], cubeSchema),
                        DayOfWeekName = IsNullOrEmptyWithDefaultValue<string>("DayOfWeekName", responseData[responseDataIndex], cubeSchema),
                        DayOfWeek = IsNullOrEmptyWithDefaultValue<int>("DayOfWeek", responseData[responseDataIndex], cubeSchema),
                        WeekDayNumber = IsNullOrEmptyWithDefaultValue<int>("WeekDayNumber", responseData[responseDataIndex], cubeSchema),
                        HourMinute = IsNullOrEmptyWithDefaultValue<string>("HourMinute", responseData[responseDataIndex], cubeSchema)
                    });
                }

            }

            // ToList hands back a new list copied from dataList, holding the same DatasetData
            // objects in the same order.
            return dataList.ToList();
        }

    }
}
