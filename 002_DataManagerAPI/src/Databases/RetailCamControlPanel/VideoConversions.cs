/*
 * Records one uploaded file name and time, with a Converted flag that starts false on a new
 * instance.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class VideoConversions {
        public long Id { get; set; }
        public System.DateTime UploadedDateTime { get; set; }
        public string FileName { get; set; }
        public bool Converted { get; set; }
    }
}
