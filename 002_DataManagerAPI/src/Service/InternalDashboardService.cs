/*
 * Builds dashboard datasets from the FreePbxs call records held in InternalDashboardContext.
 * GetInternalDashboardData maps each requested metric code to one private builder. Each builder
 * loads the matching rows for the last 365 days plus today into memory, then groups them with
 * LINQ. The daily builder groups by destination and calendar day, the answered-by builder by
 * destination and five age bands, and the missed-call builder by calendar day and three hour
 * bands. The builders share only the context, and each one works out its window from
 * DateTime.UtcNow on every call.
 */
using DataManagerAPI.Databases.InternalDashboard;
using DataManagerAPI.EnumItem;
using DataManagerAPI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Holds nothing but the injected context, so every request queries the database again.
    /// </summary>
    public class InternalDashboardService
    {
        private readonly InternalDashboardContext internalDashboardContext;

        public InternalDashboardService(InternalDashboardContext internalDashboardContext)
        {
            this.internalDashboardContext = internalDashboardContext;
        }

        #region Get Internal Dashboard

        /// <summary>
        /// Returns one InternalDashboardVM per recognised code, in request order. Null entries and
        /// codes other than PS01, PS10 and PS08 fall through the switch and add nothing. A repeated
        /// code runs its query again and adds a second entry. An empty list gives an empty result.
        /// </summary>
        public List<InternalDashboardVM> GetInternalDashboardData(List<MetricCode?> MetricCodeEnumList)
        {
            List<InternalDashboardVM> metricVM = new List<InternalDashboardVM>();

            foreach (var code in MetricCodeEnumList)
            {
                switch (code)
                {
                    case MetricCode.PS01:
                        // Data becomes a dictionary from each destination name to that
                        // destination's list of days.
                        var dailyAnsweredCalls = GetDailyAnsweredCallsData();
                        InternalDashboardVM countData = new InternalDashboardVM();
                        countData.Data = dailyAnsweredCalls;
                        countData.GraphType = "Daily Answered Call";
                        metricVM.Add(countData);
                        break;
                    case MetricCode.PS10:
                        var answeredCallBy = GetAnsweredCallDataBy();
                        InternalDashboardVM Incominglist = new InternalDashboardVM();
                        Incominglist.Data = answeredCallBy;
                        Incominglist.GraphType = "Answered Call By Person";
                        metricVM.Add(Incominglist);
                        break;
                    case MetricCode.PS08:
                        var missCallByHour = GetMissCallDataByHour();
                        InternalDashboardVM missedCallList = new InternalDashboardVM();
                        missedCallList.Data = missCallByHour;
                        missedCallList.GraphType = "Missed Call by Hour";
                        metricVM.Add(missedCallList);
                        break;
                }
            }

            return metricVM;
        }

        /// <summary>
        /// Get the list of all answered calls issued to dialers in the last 365 days.
        /// </summary>
        private Dictionary<string, object> GetDailyAnsweredCallsData()
        {
            // Last Year Date
            DateTime lastYear = DateTime.UtcNow.Date.AddDays(-365);
            // With today as D at midnight UTC, the window runs from D-365 00:00 up to D+1 00:00,
            // which covers 366 calendar days.
            DateTime todayDate = DateTime.UtcNow.Date;

            // The filter runs in the database and ToList loads the matching rows. The grouping
            // below runs in memory. CallDate < todayDate.AddDays(1) runs to the end of today, so
            // today's calls are included.
            var data = internalDashboardContext.FreePbxs.Where(w => w.LastApp == "Dial" && w.Disposition == "ANSWERED" && !string.IsNullOrEmpty(w.DestinationName) && w.CallDate >= lastYear && w.CallDate < todayDate.AddDays(1)).ToList();

            // Sorting before grouping keeps each destination's rows newest first, because GroupBy
            // keeps source order inside a group. Groups come out in the order of each
            // destination's latest call.
            var build = data.AsEnumerable().OrderByDescending(o => o.CallDate).GroupBy(x => x.DestinationName).Select(group => new
            {
                Name = group.Key,
                Data = group.ToList(),
            }).ToList();

            Dictionary<string, object> result = new Dictionary<string, object>();
            build.ForEach(x =>
            {
                // CallDate.Value is set here because a row with a null CallDate fails the range
                // comparison in the query. Grouping by .Date drops the time, so Datetime always
                // ends in 00:00:00. Year is read from the first row, which matches the key's year
                // because all rows in the group share one day.
                var groupedBy = x.Data.GroupBy(group => group.CallDate.Value.Date, group => group).Select(s => new DailyCallDataVM
                {
                    Datetime = s.Key.ToString("yyyy-MM-dd HH:mm:ss"),
                    count = s.Count(),
                    Year = s.Select(i => i.CallDate.Value.Year).FirstOrDefault(),
                    IDs = s.Select(i => i.Id).ToList(),
                }).ToList();

                // Each name comes from a distinct group, so Add never meets a duplicate key.
                result.Add(x.Name, groupedBy);
            });
            return result;
        }

        /// <summary>
        /// Get the list of all answered incoming calls in the last 365 days, grouped by age.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<object>>> GetAnsweredCallDataBy()
        {
            // Last Year Date
            DateTime lastYear = DateTime.UtcNow.Date.AddDays(-365);
            DateTime todayDate = DateTime.UtcNow.Date;

            // Uses the same window as the daily query but keeps only incoming calls (CallType IN).
            var data = internalDashboardContext.FreePbxs.Where(w => w.LastApp == "Dial" && w.Disposition == "ANSWERED" && w.CallType == "IN" && !string.IsNullOrEmpty(w.DestinationName) && w.CallDate >= lastYear && w.CallDate < todayDate.AddDays(1)).ToList();

            // Last  Date
            DateTime endDate = DateTime.UtcNow.Date.AddDays(1);
            // Each boundary is a midnight UTC counted back from today, and endDate equals the
            // query's upper bound.
            DateTime last7Days = DateTime.UtcNow.Date.AddDays(-7);
            DateTime last30Days = DateTime.UtcNow.Date.AddDays(-30);
            DateTime last60Days = DateTime.UtcNow.Date.AddDays(-60);
            DateTime last90Days = DateTime.UtcNow.Date.AddDays(-90);

            var build = data.AsEnumerable().OrderByDescending(o => o.CallDate).GroupBy(x => x.DestinationName).Select(group => new
            {
                Name = group.Key,
                Data = group.ToList(),
            }).ToList();

            Dictionary<string, Dictionary<string, List<object>>> result = new Dictionary<string, Dictionary<string, List<object>>>();
            build.ForEach(x =>
            {
                var list = new List<object>();
                // The five ranges are half-open and meet end to end, so each row lands in exactly
                // one band and the counts add up to the destination's total. For example, a call
                // at D-8 23:00 is before last7Days and on or after last30Days, so it counts under
                // 8-30 days, while a call at D-7 00:00 counts under 0-7 days.
                List<FreePbxs> dataLast7Days = x.Data.Where(w => w.CallDate >= last7Days && w.CallDate < endDate).ToList();
                List<FreePbxs> dataLast30Days = x.Data.Where(w => w.CallDate >= last30Days && w.CallDate < last7Days).ToList();
                List<FreePbxs> dataLast60Days = x.Data.Where(w => w.CallDate >= last60Days && w.CallDate < last30Days).ToList();
                List<FreePbxs> dataLast90Days = x.Data.Where(w => w.CallDate >= last90Days && w.CallDate < last60Days).ToList();
                // This open-ended band still stops at the query's 365-day lower limit.
                List<FreePbxs> dataAbove90Days = x.Data.Where(w => w.CallDate < last90Days).ToList();

                var last7DaysData = new Dictionary<string, object>() {
                    { "0-7 days", new IncomingCallDataVM {
                        count = dataLast7Days.Count(),
                        IDs = dataLast7Days.Select(s => s.Id).ToList()
                    }}
                };

                var last30DaysData = new Dictionary<string, object>() {
                    { "8-30 days", new IncomingCallDataVM {
                        count = dataLast30Days.Count(),
                        IDs = dataLast30Days.Select(s => s.Id).ToList()
                    }}
                };

                var last60DaysData = new Dictionary<string, object>() {
                    { "31-60 days", new IncomingCallDataVM {
                        count = dataLast60Days.Count(),
                        IDs = dataLast60Days.Select(s => s.Id).ToList()
                    }}
                };

                var last90DaysData = new Dictionary<string, object>() {
                    { "61-90 days", new IncomingCallDataVM {
                        count = dataLast90Days.Count(),
                        IDs = dataLast90Days.Select(s => s.Id).ToList()
                    }}
                };

                var greaterThen90DaysData = new Dictionary<string, object>() {
                    { ">90 days", new IncomingCallDataVM {
                        count = dataAbove90Days.Count(),
                        IDs = dataAbove90Days.Select(s => s.Id).ToList()
                    }}
                };

                // The bands are stored as five single-key dictionaries in a fixed newest-to-oldest
                // order, so consumers can read them either by position or by label.
                list.AddRange(new List<Dictionary<string, object>>() {
                    last7DaysData, last30DaysData, last60DaysData,
                    last90DaysData, greaterThen90DaysData
                });

                var collectData = new Dictionary<string, List<object>>(){
                    { "Data", list }
                };

                result.Add(x.Name, collectData);
            });
            return result;
        }

        /// <summary>
        /// Get the list of MissedCalls in last 365 days
        /// </summary>
        /// <returns></returns>
        private ResponseDataVM GetMissCallDataByHour()
        {
            // Last Year Date
            DateTime endDate = DateTime.UtcNow.Date.AddDays(-365);
            DateTime todayDate = DateTime.UtcNow.Date;

            // Unlike the answered queries, this one has no DestinationName filter, so missed calls
            // without a destination are counted too.
            var data = internalDashboardContext.FreePbxs.Where(w => w.LastApp == "Dial" && w.Disposition == "NO ANSWER" && w.CallType == "IN" && w.CallDate >= endDate && w.CallDate < todayDate.AddDays(1)).ToList();

            // Rows are grouped by calendar day after the newest-first sort, so days come out
            // newest first, and a day with no missed calls gets no entry.
            var build = data.AsEnumerable().OrderByDescending(o => o.CallDate).GroupBy(x => x.CallDate.Value.Date).Select(group => new
            {
                Name = group.Key,
                Data = group.ToList(),
            }).ToList();

            ResponseDataVM response = new ResponseDataVM();

            List<object> missCall = new List<object>();
            build.ForEach(x =>
            {
                var list = new List<object>();

                int ukWorkingStart = 10;
                int ukWorkingEnd = 17;
                int myWorkingStart = 1;

                // Hours are read from CallDate as stored, with no time-zone conversion. The three
                // bands split hours 0-23 with no gap or overlap: 1-9 go to MYOfficeHour, 10-16 to
                // UKOfficeHour, and 0 plus 17-23 to Others. For example, 09:59 falls in
                // MYOfficeHour, while 17:00 and 00:30 both fall in Others.
                List<FreePbxs> myOfficeTime = x.Data.Where(w => w.CallDate.Value.Hour >= myWorkingStart && w.CallDate.Value.Hour < ukWorkingStart).ToList();
                List<FreePbxs> ukOfficeTime = x.Data.Where(w => w.CallDate.Value.Hour >= ukWorkingStart && w.CallDate.Value.Hour < ukWorkingEnd).ToList();
                List<FreePbxs> othersOfficeTime = x.Data.Where(w => w.CallDate.Value.Hour >= ukWorkingEnd || w.CallDate.Value.Hour < myWorkingStart).ToList();

                var myOfficeTimeData = new Dictionary<string, object>() {
                    { "MYOfficeHour", new IncomingCallDataVM {
                        count = myOfficeTime.Count(),
                        IDs = myOfficeTime.Select(s => s.Id).ToList()
                    }}
                };

                var ukOfficeTimeData = new Dictionary<string, object>() {
                    { "UKOfficeHour", new IncomingCallDataVM {
                        count = ukOfficeTime.Count(),
                        IDs = ukOfficeTime.Select(s => s.Id).ToList()
                    }}
                };

                var otherTimeData = new Dictionary<string, object>() {
                    { "Others", new IncomingCallDataVM {
                        count = othersOfficeTime.Count(),
                        IDs = othersOfficeTime.Select(s => s.Id).ToList()
                    }}
                };

                list.AddRange(new List<Dictionary<string, object>>() {
                    myOfficeTimeData, ukOfficeTimeData, otherTimeData
                });

                // Date keeps only the day part, unlike the daily answered data, whose Datetime
                // carries a zero time.
                DailyMissCallVM tempData = new DailyMissCallVM
                {
                    Date = x.Name.ToString("yyyy-MM-dd"),
                    HourlyData = list
                };

                missCall.Add(tempData);
            });
            // All days are returned as one list inside a single ResponseDataVM, not keyed by date.
            response.Data = missCall;
            return response;
        }

        #endregion
    }
}
