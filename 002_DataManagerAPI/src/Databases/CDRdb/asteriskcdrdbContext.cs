/*
 * EF Core context over the cdr call records of a MySQL database, exposed through the keyless Cdr
 * set. The connection comes from injected options when given, otherwise from OnConfiguring via
 * DBConnection.Connect("CDRdbDF"). OnModelCreating maps each property to its cdr column and type
 * and declares the indexes, then hands the builder to OnModelCreatingPartial so another part of
 * the partial class can add more configuration afterwards.
 */
using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Databases.CDRdb
{
    public partial class asteriskcdrdbContext : DbContext
    {
        /// <summary>
        /// Parameterless constructor leaves options unset, so OnConfiguring supplies the MySQL
        /// connection.
        /// </summary>
        public asteriskcdrdbContext()
        {
        }

        /// <summary>
        /// Options passed here mark the builder as configured, so OnConfiguring leaves them alone
        /// and the injected connection is used.
        /// </summary>
        public asteriskcdrdbContext(DbContextOptions<asteriskcdrdbContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// Cdr has no key, so this set serves queries only and EF Core neither tracks nor saves its
        /// rows.
        /// </summary>
        public virtual DbSet<Cdr> Cdr { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Skipped when the options constructor already set a provider, so a context never ends
            // up with two connections.
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseMySQL(DBConnection.Connect("CDRdbDF"));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Cdr>(entity =>
            {
                // The cdr table has no primary key, so the entity is keyless.
                entity.HasNoKey();

                entity.ToTable("cdr");

                // The index names match the lowercase column names; they affect only the model and
                // migrations, not the queries EF builds.
                entity.HasIndex(e => e.CallDate)
                    .HasDatabaseName("calldate");

                entity.HasIndex(e => e.Dst)
                    .HasDatabaseName("dst");

                entity.HasIndex(e => e.Uniqueid)
                    .HasDatabaseName("uniqueid");

                // No IsRequired is needed here: DateTime is a value type, so the column is already
                // non-null in the model.
                entity.Property(e => e.CallDate)
                    .HasColumnName("calldate")
                    .HasColumnType("datetime");

                entity.Property(e => e.Clid)
                    .IsRequired()
                    .HasColumnName("clid")
                    .HasColumnType("varchar(80)");

                entity.Property(e => e.Src)
                    .IsRequired()
                    .HasColumnName("src")
                    .HasColumnType("varchar(80)");

                entity.Property(e => e.Dst)
                    .IsRequired()
                    .HasColumnName("dst")
                    .HasColumnType("varchar(80)");

                entity.Property(e => e.Dstchannel)
                    .IsRequired()
                    .HasColumnName("dstchannel")
                    .HasColumnType("varchar(80)");

                entity.Property(e => e.Lastapp)
                    .IsRequired()
                    .HasColumnName("lastapp")
                    .HasColumnType("varchar(80)");

                // Duration is an int, so a value past int range in the column would fail to read.
                entity.Property(e => e.Duration)
                    .HasColumnName("duration")
                    .HasColumnType("int(11)");

                entity.Property(e => e.Disposition)
                    .IsRequired()
                    .HasColumnName("disposition")
                    .HasColumnType("varchar(45)");

                entity.Property(e => e.Uniqueid)
                    .IsRequired()
                    .HasColumnName("uniqueid")
                    .HasColumnType("varchar(32)");

                entity.Property(e => e.Cnum)
                    .IsRequired()
                    .HasColumnName("cnum")
                    .HasColumnType("varchar(80)");

                entity.Property(e => e.Cnam)
                    .IsRequired()
                    .HasColumnName("cnam")
                    .HasColumnType("varchar(80)");
            });

            // If no other part of the class implements this partial method, the call does nothing.
            OnModelCreatingPartial(modelBuilder);
        }

        partial void OnModelCreatingPartial(ModelBuilder modelBuilder);
    }
}
