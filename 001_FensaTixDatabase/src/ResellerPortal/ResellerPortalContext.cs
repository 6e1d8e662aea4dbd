using DataManagerAPI.Databases;
using Microsoft.EntityFrameworkCore;

namespace FensaTix.Database.ResellerPortal
{
    /// <summary>
    /// EF Core context for the reseller portal database; the connection is the ResellerPortalDF entry of Config.json.
    /// </summary>
    public partial class ResellerPortalContext : DbContext
    {
        public ResellerPortalContext()
        {
        }

        public ResellerPortalContext(DbContextOptions<ResellerPortalContext> options)
            : base(options)
        {
        }

        public virtual DbSet<Companies> Companies { get; set; }
        public virtual DbSet<Users> Users { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(DBConnection.Connect("ResellerPortalDF"));
            }
        }
    }
}
