using DataManagerAPI.Databases;
using Microsoft.EntityFrameworkCore;

namespace Database.Doris
{
    /// <summary>
    /// EF Core context for the Doris analytics database (Doris speaks MySQL); the connection is the DorisClient entry of Config.json.
    /// </summary>
    public partial class DorisContext : DbContext
    {
        public DorisContext()
        {
        }

        public DorisContext(DbContextOptions<DorisContext> options)
            : base(options)
        {
        }

        public virtual DbSet<DeviceHourlyAutoCountData> DeviceHourlyAutoCountData { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseMySQL(DBConnection.Connect("DorisClient"));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<DeviceHourlyAutoCountData>(entity =>
            {
                // A row is known by these six values, as DeviceHourlyAutoCountDataRepository.Upsert matches it.
                entity.HasKey(e => new { e.areaid, e.branchid, e.companyid, e.serial, e.currentlocaltime, e.heartbeatcount });
            });
        }
    }
}
