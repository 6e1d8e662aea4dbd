namespace DataManagerAPI.Databases.RetailCamControlPanel {
    /// <summary>
    /// A device profile (the kind of place a counter counts in); VisibleIn is a comma-separated list.
    /// </summary>
    public partial class DeviceProfiles {
        public long Id { get; set; }
        public string ProfileKey { get; set; }
        public string ProfileName { get; set; }
        public int Category { get; set; }
        public string VisibleIn { get; set; }
    }
}
