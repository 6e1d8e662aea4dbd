using System;

namespace DataManagerAPI.Databases.DataManager
{
    /// <summary>
    /// The current local time of a site.
    /// </summary>
    public partial class BranchCurrentLocalTimeInfo
    {
        public long SiteId { get; set; }
        public DateTime LocalTime { get; set; }
    }
}
