/*
 * EF Core context over the devices table of a MySQL database, exposed through the Devices set.
 * Injected options take precedence; otherwise OnConfiguring connects via
 * DBConnection.Connect("FreePBXDF"). OnModelCreating maps each Devices property to its column and
 * type, then calls the partial OnModelCreatingPartial hook for extra configuration.
 */
using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Databases.FreePBX
{
    public partial class asteriskContext : DbContext
    {
        /// <summary>
        /// Parameterless constructor leaves options unset, so OnConfiguring supplies the MySQL
        /// connection.
        /// </summary>
        public asteriskContext()
        {
        }

        public asteriskContext(DbContextOptions<asteriskContext> options)
            : base(options)
        {
        }

        public virtual DbSet<Devices> Devices { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                // Reached only by the parameterless constructor, because injected options make
                // IsConfigured true.
                optionsBuilder.UseMySQL(DBConnection.Connect("FreePBXDF"));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Devices>(entity =>
            {
                entity.ToTable("devices");

                // With no HasKey call, EF Core's convention makes the property named Id the key,
                // here a varchar(20) string.
                entity.Property(e => e.Id)
                    .HasColumnName("id")
                    .HasColumnType("varchar(20)");

                // Tech, Dial and Devicetype are required; saving a row with any of them null fails
                // validation in the model.
                entity.Property(e => e.Tech)
                    .IsRequired()
                    .HasColumnName("tech")
                    .HasColumnType("varchar(10)");

                entity.Property(e => e.Dial)
                    .IsRequired()
                    .HasColumnName("dial")
                    .HasColumnType("varchar(255)");

                entity.Property(e => e.Devicetype)
                    .IsRequired()
                    .HasColumnName("devicetype")
                    .HasColumnType("varchar(5)");

                // User, Description, EmergencyCid and HintOverride carry no IsRequired, so they
                // may be null.
                entity.Property(e => e.User)
                    .HasColumnName("user")
                    .HasColumnType("varchar(50)");

                entity.Property(e => e.Description)
                    .HasColumnName("description")
                    .HasColumnType("varchar(50)");

                entity.Property(e => e.EmergencyCid)
                    .HasColumnName("emergency_cid")
                    .HasColumnType("varchar(100)");

                entity.Property(e => e.HintOverride)
                    .HasColumnName("hint_override")
                    .HasColumnType("varchar(100)");
            });

            // This call does nothing unless another part of the partial class implements the hook.
            OnModelCreatingPartial(modelBuilder);
        }

        partial void OnModelCreatingPartial(ModelBuilder modelBuilder);
    }
}
