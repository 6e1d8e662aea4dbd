using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Utility: the Cube.js system token, the local time of a branch or area, operating hour spans.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// The bearer token this server sends to Cube.js for its own queries (the CubeJSByPassToken setting of Config.json).
        /// </summary>
        public static string CubeJSByPassToken => GetThisServerDataManagerHostAddress("CubeJSByPassToken");

        /// <summary>
        /// The current time as the clock of the branch's time zone shows it (UTC when the branch has no known zone).
        /// </summary>
        public static DateTime GetBranchCurrentLocalTime(long branchId)
        {
            using var db = new RetailCamControlPanelContext();
            string timezone = db.Ffbranches.Where(w => w.Id == branchId).Select(s => s.Timezone).FirstOrDefault();
            return GetLocalDateTime(DateTime.UtcNow, timezone);
        }

        /// <summary>
        /// The current time as the clock of the time zone of the area's branch shows it.
        /// </summary>
        public static DateTime GetAreaCurrentLocalTime(long areaId)
        {
            using var db = new RetailCamControlPanelContext();
            long branchId = db.Ffareas.Where(w => w.Id == areaId).Select(s => s.BranchId).FirstOrDefault();
            return GetBranchCurrentLocalTime(branchId);
        }

        /// <summary>
        /// Sets the span of an operating hour: overnight when it ends at an earlier time of day than it starts (it ends
        /// the next day), valid unless it starts and ends at the same time of day.
        /// </summary>
        public static BulkBranchOperatingHour IsNormalTimeOrOvernight(DateTime startTime, DateTime endTime, BulkBranchOperatingHour item)
        {
            item.StartTime = startTime;
            item.EndTime = endTime;
            item.StartTimeString = startTime.ToString("HH:mm");
            item.EndTimeString = endTime.ToString("HH:mm");
            item.IsOvernight = endTime.TimeOfDay < startTime.TimeOfDay;
            item.IsValid = endTime.TimeOfDay != startTime.TimeOfDay;
            return item;
        }
    }
}
