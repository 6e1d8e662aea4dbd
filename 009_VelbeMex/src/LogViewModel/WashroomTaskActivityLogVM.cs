using System;

namespace VelbeMex.LogViewModel
{
    /// <summary>
    /// Does not derive from LogBaseVM, so it has its own string Id and no Detail or Status.
    /// </summary>
    public class WashroomTaskActivityLogVM
    {
        public string Id { get; set; }
        public string TaskId { get; set; }
        public long AreaId { get; set; }
        public long SiteId { get; set; }
        public long CompanyId { get; set; }

        /// <summary>
        /// scheduled, in-progress, cannot-do, done, overdue
        /// to avoid an unexpected number being stored which 
        /// might be due to change in enum
        /// </summary>
        public string ActivityType { get; set; }

        public long FC05 { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }

        /// <summary>
        /// scheduler, "user", QR, "NFC"
        /// to avoid an unexpected number being stored which 
        /// might be due to change in enum
        /// </summary>
        public string TriggerType { get; set; }
    }
}
