/*
 * Summary of one meeting in an area: optional links to a session and a booking, the meeting's
 * optional times, its duration, a status string and its average occupancy.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class AreaUsageSessionsSummaries {
        public long Id { get; set; }
        /// <summary>
        /// Nullable, so a summary can exist with no session linked; BookingId below is likewise
        /// optional.
        /// </summary>
        public Nullable<long> SessionId { get; set; }
        public long AreaId { get; set; }
        public Nullable<long> BookingId { get; set; }
        public Nullable<System.DateTime> MeetingStartDateTime { get; set; }
        public Nullable<System.DateTime> MeetingEndDateTime { get; set; }
        public int MeetingDuration { get; set; }
        public string MeetingStatus { get; set; }
        public double MeetingAvgOccupancy { get; set; }
    }
}
