/*
 * Heartbeat update for one company serial, with a data timestamp and the upload time in both local
 * and UTC form.
 */
using System;

namespace Service.ViewModel
{
    public class UpdateDeviceHeartbeatVM
    {
        public string CompanySerial { get; set; }
        public long DataTimestamp { get; set; }
        public DateTime UploadedLocalDateTime { get; set; }
        public DateTime UploadedUTCDateTime { get; set; }
    }
}
