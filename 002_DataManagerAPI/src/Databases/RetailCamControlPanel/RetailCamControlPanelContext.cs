using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Databases.RetailCamControlPanel
{
    public partial class RetailCamControlPanelContext : DbContext
    {
        /// <summary>
        /// Parameterless constructor leaves options unset, so OnConfiguring supplies the connection.
        /// </summary>
        public RetailCamControlPanelContext()
        {
        }

        public RetailCamControlPanelContext(DbContextOptions<RetailCamControlPanelContext> options)
            : base(options)
        {
        }

        public virtual DbSet<SystemSettings> SystemSettings { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(DBConnection.Connect("RetailCamControlPanelDF"));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            OnModelCreatingPartial(modelBuilder);
        }

        partial void OnModelCreatingPartial(ModelBuilder modelBuilder);
    }
}
