/*
 * One call record: calldate is a non-nullable DateTime, duration and billsec are ints that read as
 * 0 when absent, and all other fields are text.
 */
using System;

namespace DataManagerAPI.ViewModels.DataObject
{
    public class PhoneLog
    {
        public DateTime calldate { get; set; }
        public string clid { get; set; }
        public string src { get; set; }
        public string dst { get; set; }
        public string dcontext { get; set; }
        public string channel { get; set; }
        public string dstchannel { get; set; }
        public string lastapp { get; set; }
        public int duration { get; set; }
        public int billsec { get; set; }
        public string disposition { get; set; }
    }
}
