/*
 * Row shape for a bus's last seen GPS position, velocity and odometer. Its GPS, odometer and
 * insert dates are non-nullable, unlike BusData's, so every row carries all three.
 */
using System;

namespace DataManagerAPI.Databases.DataManager
{
    /// <summary>
    /// The last seen position and odometer of a bus.
    /// </summary>
    public partial class BusLastSeen
    {
        public long BusLastSeenId { get; set; }
        public string Serial { get; set; }
        public long SiteId { get; set; }
        public DateTime ModDateGps { get; set; }
        public DateTime ModDateOdo { get; set; }
        public DateTime InsDate { get; set; }
        public string InsUser { get; set; }
        public double Velocity { get; set; }
        public double Odometer { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
