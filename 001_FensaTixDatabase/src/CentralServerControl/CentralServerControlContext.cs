/*
 * Maps the central server control tables, among them the device QC, hardware test, Wi-Fi and
 * pre-delivery records, to EF Core sets, and falls back to SQL Server through DBConnection.Connect
 * when no options were given.
 */
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.EntityFrameworkCore;

namespace FensaTix.Database.CentralServerControl
{
    /// <summary>
    /// EF Core context for the central server control database (servers, companies and branches of every server); the connection is the CentralServerControlDF entry of Config.json.
    /// </summary>
    public partial class CentralServerControlContext : DbContext
    {
        public CentralServerControlContext()
        {
        }

        public CentralServerControlContext(DbContextOptions<CentralServerControlContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// With no OnModelCreating, the four device sets here take their keys from [Key] on a
        /// serial column. AllServerSiteDailyFootfallData and DevexpressDashboardReportQueries take
        /// theirs from the Id convention.
        /// </summary>
        public virtual DbSet<DeviceWifiSsidDetail> DeviceWifiSsidDetail { get; set; }
        public virtual DbSet<AllServerCompanies> AllServerCompanies { get; set; }
        public virtual DbSet<Ffservers> Ffservers { get; set; }
        public virtual DbSet<AllServerSiteDailyFootfallData> AllServerSiteDailyFootfallData { get; set; }
        public virtual DbSet<DevexpressDashboardReportQueries> DevexpressDashboardReportQueries { get; set; }
        public virtual DbSet<PreDeliveryDetails> PreDeliveryDetails { get; set; }
        public virtual DbSet<DeviceFinalQcdetail> DeviceFinalQcdetail { get; set; }
        public virtual DbSet<DeviceHardwareTestDetail> DeviceHardwareTestDetail { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(DBConnection.Connect("CentralServerControlDF"));
            }
        }
    }
}
