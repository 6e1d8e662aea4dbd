/*
 * Entity Framework Core context that exposes the FreePbxs and UpdateControls tables on SQL Server.
 * When no options are passed in, it falls back to a connection string from DBConnection.Connect.
 * OnModelCreating maps column names, types and nullability for both entities. It then hands the
 * builder to an optional partial hook.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DataManagerAPI.Databases.InternalDashboard
{
    public partial class InternalDashboardContext : DbContext
    {
        /// <summary>
        /// Takes no options, so the connection comes from the fallback in OnConfiguring.
        /// </summary>
        public InternalDashboardContext()
        {
        }

        /// <summary>
        /// If these options already set a provider, IsConfigured is true and the fallback in
        /// OnConfiguring is skipped.
        /// </summary>
        public InternalDashboardContext(DbContextOptions<InternalDashboardContext> options)
            : base(options)
        {
        }

        public virtual DbSet<FreePbxs> FreePbxs { get; set; }
        public virtual DbSet<UpdateControls> UpdateControls { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // This guard stops the fallback from replacing a provider that was passed in through
            // the options constructor.
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(DBConnection.Connect("InternalDashboardDF"));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<FreePbxs>(entity =>
            {
                // Maps to the table name "FreePBXs" rather than the name taken from the DbSet
                // property.
                entity.ToTable("FreePBXs");

                entity.Property(e => e.Id).HasColumnName("ID");

                // Stored as SQL Server datetime instead of EF Core's default datetime2.
                entity.Property(e => e.CallDate).HasColumnType("datetime");

                // Marked NOT NULL, and stored as varchar rather than nvarchar.
                entity.Property(e => e.CallId)
                    .IsRequired()
                    .IsUnicode(false);

                // The column is named in lower camel case, unlike the property.
                entity.Property(e => e.CallType)
                    .HasColumnName("callType")
                    .IsUnicode(false);

                entity.Property(e => e.CallerName).IsUnicode(false);

                entity.Property(e => e.CallerNum).IsUnicode(false);

                entity.Property(e => e.Destination).IsUnicode(false);

                entity.Property(e => e.DestinationChannel).IsUnicode(false);

                entity.Property(e => e.DestinationName).IsUnicode(false);

                entity.Property(e => e.Disposition).IsUnicode(false);

                entity.Property(e => e.LastApp).IsUnicode(false);

                entity.Property(e => e.Sources).IsUnicode(false);

                entity.Property(e => e.UniqueId).IsUnicode(false);
            });

            // Only the key column is renamed to "ID"; the table and other columns use EF Core
            // conventions.
            modelBuilder.Entity<UpdateControls>(entity =>
            {
                entity.Property(e => e.Id).HasColumnName("ID");
            });

            // Runs last, so any partial implementation can add to or override the mappings above.
            // With no implementation, the call does nothing.
            OnModelCreatingPartial(modelBuilder);
        }

        partial void OnModelCreatingPartial(ModelBuilder modelBuilder);
    }
}
