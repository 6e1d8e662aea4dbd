/*
 * An hourly camera row keyed jointly on ValueDateTime and CameraId in the context.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class FfcameraHourlyValues {
        public System.DateTime ValueDateTime { get; set; }
        public long CameraId { get; set; }
    }
}
