using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// A weekly operating hour of a branch as callers send and read it.
    /// </summary>
    public class BranchOperatingHourExternal
    {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public long CompanyID { get; set; }
        public int Day { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsDayOff { get; set; }
    }

    /// <summary>
    /// A special (dated) operating hour of a branch as callers send and read it.
    /// </summary>
    public class BranchSpecialOperatingHourExternal
    {
        public long BranchId { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public DateTime Date { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsDayOff { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// The weekly and special operating hours of a company's branches, read or set at once.
    /// </summary>
    public class BulkUpdateBranchOperatingHourAPIPayload
    {
        public List<BranchOperatingHourExternal> BranchOperatingHour { get; set; }
        public List<BranchSpecialOperatingHourExternal> BranchSpecialOperatingHour { get; set; }
    }

    /// <summary>
    /// A weekly operating hour being validated: overnight when it ends the next day.
    /// </summary>
    public class BulkBranchOperatingHour
    {
        public long BranchId { get; set; }
        public string BranchCode { get; set; }
        public long CompanyID { get; set; }
        public int Day { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string StartTimeString { get; set; }
        public string EndTimeString { get; set; }
        public bool IsDayOff { get; set; }
        public bool IsOvernight { get; set; }
        public bool IsValid { get; set; }
    }

    /// <summary>
    /// A stored weekly operating hour of a branch with its times as HH:mm.
    /// </summary>
    public class FFBranchOperatingHourViewModel
    {
        public long ID { get; set; }
        public long BranchId { get; set; }
        public int Day { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string StringStartTime { get; set; }
        public string StringEndTime { get; set; }
        public bool isDayOff { get; set; }
        public bool hasSetOptHour { get; set; }
    }
}
