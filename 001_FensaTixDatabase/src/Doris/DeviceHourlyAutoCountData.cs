/*
 * One device's heartbeat count at a local time. DorisContext makes all six columns together its
 * key.
 */
using System;

namespace Database.Doris
{
    public partial class DeviceHourlyAutoCountData
    {
        public long areaid { get; set; }
        public long branchid { get; set; }
        public long companyid { get; set; }
        public string serial { get; set; }
        public DateTime currentlocaltime { get; set; }
        public int heartbeatcount { get; set; }
    }
}
