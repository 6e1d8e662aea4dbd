namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// A configuration job for a device: the key to set, its values (JSON) and the job's state
    /// (DeviceConfigurationJobStatus).
    /// </summary>
    public partial class DeviceConfigurationJobRequests {
        public Guid Id { get; set; }
        public string DeviceSerial { get; set; }
        public string ConfigKey { get; set; }
        public string ConfigValue { get; set; }
        public int Status { get; set; }
        public long RequestedByUserId { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
    }
}
