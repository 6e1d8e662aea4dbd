/*
 * View row keyed on CompanySerial in the context, with the owning CompanyId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class OptimizedDeviceTrackerView {
        public string CompanySerial { get; set; }
        public long CompanyId { get; set; }
    }
}
