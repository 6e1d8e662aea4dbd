using System;

namespace DataManagerAPI.Databases.CDRdb
{
    /// <summary>
    /// One call detail record. The table has no key, so rows are read only.
    /// </summary>
    public partial class Cdr
    {
        public DateTime CallDate { get; set; }
        public string Clid { get; set; }
        public string Src { get; set; }
        public string Dst { get; set; }
        public string Dstchannel { get; set; }
        public string Lastapp { get; set; }
        public int Duration { get; set; }
        public string Disposition { get; set; }
        public string Uniqueid { get; set; }
        public string Cnum { get; set; }
        public string Cnam { get; set; }
    }
}
