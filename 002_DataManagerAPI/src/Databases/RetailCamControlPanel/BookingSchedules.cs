/*
 * A scheduled booking keyed by a Guid and tied to a site, location, area and user, with a title, a
 * start time kept both local and UTC, a duration and integer type and status codes.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BookingSchedules {
        public System.Guid Id { get; set; }
        public long BookingId { get; set; }
        public long SiteId { get; set; }
        public long LocationId { get; set; }
        public long AreaId { get; set; }
        public long UserId { get; set; }
        public string BookingTitle { get; set; }
        public System.DateTime BookingStartDateTime { get; set; }
        /// <summary>
        /// The local and UTC starts are separate fields; nothing here keeps them consistent, so
        /// writers must set both.
        /// </summary>
        public System.DateTime BookingStartDateTimeUtc { get; set; }
        public long BookingDuration { get; set; }
        public int BookingTypeEnum { get; set; }
        public int BookingStatus { get; set; }
        public bool IsPushedToEsl { get; set; }
        /// <summary>
        /// DagRunIds is one string; its format is set by whoever writes it.
        /// </summary>
        public string DagRunIds { get; set; }
    }
}
