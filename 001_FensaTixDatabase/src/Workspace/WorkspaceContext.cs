using DataManagerAPI.Databases;
using Microsoft.EntityFrameworkCore;

namespace FensaTix.Database.Workspace
{
    /// <summary>
    /// EF Core context for the workspace database (site verification, call centre); the connection is the WorkspaceDF entry of Config.json.
    /// </summary>
    public partial class WorkspaceContext : DbContext
    {
        public WorkspaceContext()
        {
        }

        public WorkspaceContext(DbContextOptions<WorkspaceContext> options)
            : base(options)
        {
        }

        public virtual DbSet<SiteVerificationDetails> SiteVerificationDetails { get; set; }
        public virtual DbSet<SiteVerificationVideoLink> SiteVerificationVideoLink { get; set; }
        public virtual DbSet<SiteReport> SiteReport { get; set; }
        public virtual DbSet<FensaTix.Database.Module.IncidentModule.Call> FensaTixCallCentre { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(DBConnection.Connect("WorkspaceDF"));
            }
        }
    }
}
