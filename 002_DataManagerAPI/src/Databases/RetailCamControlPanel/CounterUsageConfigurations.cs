/*
 * Usage type of a counter on a server, matched by CounterSerial, with an IsDeleted flag.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class CounterUsageConfigurations {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public string CounterSerial { get; set; }
        public int UsageType { get; set; }
        public bool IsDeleted { get; set; }
    }
}
