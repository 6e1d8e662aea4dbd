namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class MeshHubDetails {
        public string Id { get; set; }
        public string CompanySerial { get; set; }
        public string Imei { get; set; }
        public System.DateTime CreatedUtcdateTime { get; set; }
        public System.DateTime LastUpdatedUtcdateTime { get; set; }
    }
}
