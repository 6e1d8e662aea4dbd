using System;

namespace FensaTix.Database
{
    /// <summary>
    /// One action taken on a site under verification, kept as a document of the activity-log collection.
    /// </summary>
    public class SiteVerificationActivityLog
    {
        public string Id { get; set; }
        public string ServerGuid { get; set; }
        public long BranchId { get; set; }
        public DateTime Time { get; set; }
        public LoggingManagers.Helper.Action Action { get; set; }
        public string ActionDetails { get; set; }
    }
}
