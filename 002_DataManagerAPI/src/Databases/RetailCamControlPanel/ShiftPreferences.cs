namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// The hours of one shift at a site or area (GranularityType says which GranularityId names).
    /// </summary>
    public partial class ShiftPreferences {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public int GranularityType { get; set; }
        public string GranularityId { get; set; }
        public Nullable<DateTime> StartTime { get; set; }
        public Nullable<DateTime> EndTime { get; set; }
        public string ShiftID { get; set; }
    }
}
