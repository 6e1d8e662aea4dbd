/*
 * State of a device's pathmap collection: an integer State with a Remark, an optional UTC
 * collection window, and creation and update times.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class DevicePathmapStatus {
        public long Id { get; set; }
        public string DeviceSerial { get; set; }
        public int State { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Both collection ends are nullable, so a row can exist before either is known.
        /// </summary>
        public Nullable<System.DateTime> CollectionStartUtcDateTime { get; set; }
        public Nullable<System.DateTime> CollectionEndUtcDateTime { get; set; }
        public System.DateTime CreatedUtcDateTime { get; set; }
        public System.DateTime UpdatedUtcDateTime { get; set; }
    }
}
