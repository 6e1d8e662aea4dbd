/*
 * Places a bus station on a bus trip, with the time scheduled for the trip there.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BusTripStationLinks {
        public System.Guid Id { get; set; }
        public System.Guid BusTripId { get; set; }
        public System.Guid BusStationId { get; set; }
        public System.DateTime ScheduledStartTime { get; set; }
    }
}
