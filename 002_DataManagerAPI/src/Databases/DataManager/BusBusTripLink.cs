namespace DataManagerAPI.Databases.DataManager
{
    /// <summary>
    /// A bus (its counter's serial) on a trip of a site, at one station link of the trip.
    /// </summary>
    public partial class BusBusTripLink
    {
        public long BusBusTripLinkId { get; set; }
        public string Serial { get; set; }
        public long SiteId { get; set; }
        public long TripId { get; set; }
        public long BusTripStationLinkId { get; set; }
    }
}
