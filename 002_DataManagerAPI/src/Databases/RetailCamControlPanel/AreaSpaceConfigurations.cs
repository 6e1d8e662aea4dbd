/*
 * Per-area settings for a bookable space, keyed by a Guid and scoped by AreaId and CompanyId:
 * capacity and booking granularity, display text and media references, Wi-Fi details, a set of
 * on/off display flags and several timing windows counted in minutes. The class only holds values,
 * so any range or consistency check belongs to the code that reads or writes it.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class AreaSpaceConfigurations {
        public System.Guid Id { get; set; }
        public long AreaId { get; set; }
        public long CompanyId { get; set; }
        public int Capacity { get; set; }
        public int BookingTimeGranularity { get; set; }
        public string SpaceDescription { get; set; }
        public bool IncludeInWorkspaceAutomationApp { get; set; }
        public string Theme { get; set; }
        public string WifiBssId { get; set; }
        public string WifiUsername { get; set; }
        public string WifiPassword { get; set; }
        public string MainPageDisplayImage { get; set; }
        public string AdvertisementVideo { get; set; }
        public string CalendarId { get; set; }
        public string AnalyticsId { get; set; }
        /// <summary>
        /// Other is a free string with no format set by this class.
        /// </summary>
        public string Other { get; set; }
        public bool ShowServicesButton { get; set; }
        public bool ShowDateTime { get; set; }
        public bool ShowWifiDetails { get; set; }
        public bool ShowTouchlessConfiguration { get; set; }
        public bool BookeyStatus { get; set; }
        public bool DisplayToggle { get; set; }
        public bool Status { get; set; }
        /// <summary>
        /// EarlyIntervalMinute and EarlyIntervalMinuteMax are separate integers; nothing in this
        /// class keeps the first no larger than the second.
        /// </summary>
        public int EarlyIntervalMinute { get; set; }
        public int EarlyIntervalMinuteMax { get; set; }
        public int BookedTimeBeforeIntervalMinute { get; set; }
        public int ShiftCancelIntervalMinute { get; set; }
    }
}
