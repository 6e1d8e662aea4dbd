namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// The in and out counts of one site on one day, with the site's region.
    /// </summary>
    public partial class SiteDiscrepancySummaries {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long BranchId { get; set; }
        public string Region { get; set; }
        public DateTime Date { get; set; }
        public long InCount { get; set; }
        public long OutCount { get; set; }
    }
}
