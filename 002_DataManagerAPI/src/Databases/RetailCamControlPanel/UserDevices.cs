/*
 * Ties an email address to a device id and mobile app id, with non-nullable created and updated
 * times that nothing here keeps in order.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class UserDevices {
        public long Id { get; set; }
        public string EmailAddress { get; set; }
        public string DeviceId { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime UpdatedDateTime { get; set; }
        public string MobileAppId { get; set; }
    }
}
