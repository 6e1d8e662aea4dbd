using System;

namespace FensaTix.Database.CentralServerControl
{
    /// <summary>
    /// A day of a site's in (Pfc01) and out (Pfc02) counts, for every server's sites.
    /// </summary>
    public partial class AllServerSiteDailyFootfallData
    {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long BranchId { get; set; }
        public DateTime ValueDateTime { get; set; }
        public double Pfc01 { get; set; }
        public double Pfc02 { get; set; }
    }
}
