/*
 * A period of a device's use by a company, with an integer product type, a UTC start and an end
 * time that is null while unset.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class DeviceUsages {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string DeviceSerial { get; set; }
        public int ProductType { get; set; }
        public System.DateTime StartedUtcDateTime { get; set; }
        public Nullable<System.DateTime> EndedUtcDateTime { get; set; }
    }
}
