using System;

namespace DataManagerAPI.Databases.DataManager
{
    /// <summary>
    /// The passengers counted in (Count1) and out (Count2) of a bus at a station link of its trip.
    /// </summary>
    public partial class PassangerFlowData
    {
        public long PassangerFlowDataId { get; set; }
        public int Count1 { get; set; }
        public int Count2 { get; set; }
        public DateTime InsDate { get; set; }
        public string InsUser { get; set; }
        public string Serial { get; set; }
        public long SiteId { get; set; }
        public long BusTripId { get; set; }
        public long BusTripStationLinkId { get; set; }
    }
}
