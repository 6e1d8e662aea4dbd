namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class MeshHubDetails {
        /// <summary>
        /// Text key; new rows take a Guid string.
        /// </summary>
        public string Id { get; set; }
        public string CompanySerial { get; set; }
        public string Imei { get; set; }
        public System.DateTime CreatedUtcdateTime { get; set; }
        public System.DateTime LastUpdatedUtcdateTime { get; set; }
    }
}
