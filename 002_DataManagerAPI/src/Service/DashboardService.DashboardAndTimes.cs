/*
 * Groups chart rows whose time falls in a date range into time buckets for a dashboard. The rows
 * are read from the control panel database, reshaped into flat records that carry a label for
 * every bucket kind, and then grouped by the one label that the caller's groupBy string selects.
 * The result is returned as a one-entry dictionary keyed by that string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Service
{
    public partial class DashboardService
    {
        public DashboardService()
        {
        }

        /// <summary>
        /// Returns a dictionary with exactly one entry, keyed by groupBy and holding the groups,
        /// each with its key under Key.Key. Any groupBy value not matched below, including null,
        /// groups by calendar year.
        /// </summary>
        public Dictionary<string, IEnumerable<object>> GetDashboardAndTimes(DateTime from, DateTime to,
            string groupBy)
        {
            Dictionary<string, IEnumerable<object>> dictionary = new Dictionary<string, IEnumerable<object>>();

            using (var retailcamDbcontrolpanel = new RetailCamControlPanelContext())
            {
                // AsEnumerable pulls the ChartData rows into memory, so the time filter and
                // everything after it run in the process. The range is half-open: rows at exactly
                // "to" are excluded. ToList runs the query before the using block disposes the
                // context.
                var result = retailcamDbcontrolpanel
                .ChartData
                .AsEnumerable()
                .Where(w => w.Time >= from && w.Time < to)
                .Select(item => new
                {
                    AreaId = item.AreaId,
                    AreaName = item.AreaName,
                    BranchId = item.BranchId,
                    BranchName = item.BranchName,
                    CompanyId = item.CompanyId,
                    CompanyName = item.CompanyName,
                    Time = item.Time.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                    M15 = item.Time.ToString("HH:mm"),
                    DayOfWeek = item.Time.DayOfWeek.ToString(),
                    Hour = (item.Time.AddMinutes(-item.Time.Minute)).AddSeconds(-item.Time.Second).ToString("HH:mm"),
                    Day = "Day " + ((item.Time - from).Days + 1).ToString(),
                    Week = "Week " + ((item.Time.Subtract(from).Days / 7) + 1),
                    Month = "Month " + (((item.Time.Year - from.Year) * 12) + item.Time.Month - from.Month + 1),
                    Quarter = "Quarter " + (((((item.Time.Year - from.Year) * 12) + item.Time.Month + 2) / 3) - ((from.Month + 2) / 3) + 1).ToString(),
                    Year = item.Time.ToString("yyyy"),
                    Month3m = new DateTime(item.Time.Year, 1 + (((item.Time.Month + 2) / 3) - 1) * 3, 1).ToString("yyyy-MM"),
                    Week1w = item.Time.ToString("yyyy-MM"),
                    DOW = item.Time.AddDays(-(((int)item.Time.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7)).ToString("yyyy-MM-dd"),
                    Date = item.Time.ToString("yyyy-MM-dd"),
                    DateTime = item.Time.ToString("yyyy-MM-dd HH:mm:ss"),
                    PFC01 = item.PFC01,
                    PFC01_1 = item.PFC01_1,
                    PFC01_11 = item.PFC01_11,
                    PFC01_12 = item.PFC01_12,
                    PFC01_21 = item.PFC01_21,
                    PFC02 = item.PFC02,
                    PFC02_1 = item.PFC02_1,
                    PFC02_11 = item.PFC02_11,
                    PFC02_12 = item.PFC02_12,
                    PFC02_21 = item.PFC02_21,
                    SFC03_1 = item.SFC03_1,
                    PFC05 = item.PFC05,
                    PFC05_11 = item.PFC05_11,
                    PSO01 = item.PSO01,
                    PSO01_1 = item.PSO01_1,
                    PSO01_11 = item.PSO01_11,
                    PSO01_12 = item.PSO01_12,
                    PSO01_21 = item.PSO01_21,
                    PSO05_1 = item.PSO05_1,
                    PSO05_11 = item.PSO05_11,
                    PSO05_12 = item.PSO05_12,
                    PSO05_21 = item.PSO05_21,
                    PSO05 = item.PSO05,
                    SSO02 = item.SSO02,
                    PSO08 = item.PSO08,
                    SSU02 = item.SSU02,
                    SSU03 = item.SSU03,
                    SSU06 = item.SSU06
                })
                .GroupBy(s => new
                {
                    Key = groupBy == "quarter" ? s.Quarter
                        : groupBy == "month" ? s.Month
                        : groupBy == "week" ? s.Week
                        : groupBy == "dayofweek" ? s.DOW
                        : groupBy == "day" ? s.Day
                        : groupBy == "hour" ? s.Hour
                        : groupBy == "15m" ? s.M15
                        : s.Year
                })
                .ToList();
                dictionary.Add(groupBy, result);
            }
            return dictionary;
        }
    }
}
