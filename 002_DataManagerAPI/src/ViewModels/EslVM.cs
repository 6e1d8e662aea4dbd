/*
 * BookingScheduleObj carries configuration changes for one booking Guid, with IsUpdate and
 * IsOwnServerNotMeta true unless set. BitmapPayload pairs an FfcSerial and EslSerial with a bitmap
 * string.
 */
using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    public class BookingScheduleObj
    {
        public string serverGuid { get; set; }
        public bool IsUpdate { get; set; } = true;
        public Guid BookingId { get; set; }
        public List<ConfigurationChange> configurationChanges { get; set; }
        public bool IsOwnServerNotMeta { get; set; } = true;
    }

    public class BitmapPayload
    {
        public string FfcSerial { get; set; }
        public string EslSerial { get; set; }        
        public string bitmapPayload { get; set; }
    }
}
