namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class DeviceVerificationDetails {
        public long Id { get; set; }
        public string Serial { get; set; }
    }
}
