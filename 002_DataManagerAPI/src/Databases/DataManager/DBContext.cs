using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Databases.DataManager
{
    /// <summary>
    /// The DataManager database of the bus jobs (the buses' GPS, odometer and passenger counts, their trip links and
    /// the sites' local times), on the Config.json connection "DataManagerDF".
    /// </summary>
    public partial class DBContext : DbContext
    {
        /// <summary>
        /// Parameterless constructor leaves options unset, so OnConfiguring supplies the connection.
        /// </summary>
        public DBContext()
        {
        }

        public DBContext(DbContextOptions<DBContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// A new context on the configured connection; the caller disposes it.
        /// </summary>
        public static DBContext Get()
        {
            return new DBContext();
        }

        public virtual DbSet<BranchCurrentLocalTimeInfo> BranchCurrentLocalTimeInfo { get; set; }
        public virtual DbSet<BusBusTripLink> BusBusTripLink { get; set; }
        public virtual DbSet<BusData> BusData { get; set; }
        public virtual DbSet<BusLastSeen> BusLastSeen { get; set; }
        public virtual DbSet<BusTicketSalesDatas> BusTicketSalesDatas { get; set; }
        public virtual DbSet<PassangerFlowData> PassangerFlowData { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseMySQL(DBConnection.Connect("DataManagerDF"));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<BranchCurrentLocalTimeInfo>(entity =>
            {
                entity.HasKey(e => e.SiteId);
                entity.Property(e => e.SiteId).ValueGeneratedNever();
            });
            modelBuilder.Entity<BusBusTripLink>().Property(e => e.BusBusTripLinkId).ValueGeneratedNever();
        }
    }
}
