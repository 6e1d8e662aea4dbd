/*
 * An Entity Framework Core context that maps six tables of a MariaDB remark database onto entity
 * classes: two changelog tables and four remark tables. It can be built with options from the
 * caller or with none; with none, OnConfiguring supplies the connection itself. OnModelCreating
 * fixes each table name, column name, SQL type, character set and collation, so entity properties
 * must stay compatible with the column types set there. No relationships or foreign keys between
 * the tables are configured, so any links between remark rows are plain columns that EF neither
 * joins nor enforces.
 */
using System;
using DataManagerAPI.Databases;
using FensaTix.Database.Remark;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace FensaTix.Database.Remark
{
    public class remarkContext : DbContext
    {
        /// <summary>
        /// The parameterless constructor leaves the options unconfigured, so the connection is set
        /// up in OnConfiguring when the context is first used.
        /// </summary>
        public remarkContext()
        {
        }

        /// <summary>
        /// Options passed here make IsConfigured true, and OnConfiguring then leaves the provider
        /// and connection exactly as supplied.
        /// </summary>
        public remarkContext(DbContextOptions<remarkContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// Because the Databasechangelog entity is keyless, rows queried through this set are never
        /// change-tracked and cannot be saved back.
        /// </summary>
        public virtual DbSet<Databasechangelog> Databasechangelog { get; set; }
        public virtual DbSet<Databasechangeloglock> Databasechangeloglock { get; set; }
        public virtual DbSet<DeviceRemark> DeviceRemark { get; set; }
        public virtual DbSet<DeviceRemarkDetail> DeviceRemarkDetail { get; set; }
        public virtual DbSet<DeviceRemarkType> DeviceRemarkType { get; set; }
        public virtual DbSet<EntityRemark> EntityRemark { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // This branch is skipped when options came through the constructor; otherwise the
            // result of DBConnection.Connect for the name MariaDBRemarkDF becomes the connection
            // string.
            if (!optionsBuilder.IsConfigured)
            {
                // Parsing a fixed server version means the MySQL provider does not open a
                // connection just to detect the version; SQL is generated for MariaDB 10.10.2
                // whatever server is reached.
                optionsBuilder.UseMySql(DBConnection.Connect("MariaDBRemarkDF"), ServerVersion.Parse("10.10.2-mariadb"));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Databasechangelog>(entity =>
            {
                // With no primary key, EF Core can query this table but will not insert, update or
                // delete its rows through SaveChanges.
                entity.HasNoKey();

                entity.ToTable("DATABASECHANGELOG");

                // IsRequired makes the column NOT NULL. The utf8mb3 character set stores at most
                // three bytes per character, so four-byte characters such as emoji cannot be
                // written to these columns.
                entity.Property(e => e.Author)
                    .IsRequired()
                    .HasColumnName("AUTHOR")
                    .HasColumnType("varchar(255)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Comments)
                    .HasColumnName("COMMENTS")
                    .HasColumnType("varchar(255)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Contexts)
                    .HasColumnName("CONTEXTS")
                    .HasColumnType("varchar(255)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Dateexecuted)
                    .HasColumnName("DATEEXECUTED")
                    .HasColumnType("datetime");

                entity.Property(e => e.DeploymentId)
                    .HasColumnName("DEPLOYMENT_ID")
                    .HasColumnType("varchar(10)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Description)
                    .HasColumnName("DESCRIPTION")
                    .HasColumnType("varchar(255)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Exectype)
                    .IsRequired()
                    .HasColumnName("EXECTYPE")
                    .HasColumnType("varchar(10)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Filename)
                    .IsRequired()
                    .HasColumnName("FILENAME")
                    .HasColumnType("varchar(255)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                // ID is an ordinary required column here, not a key, because the entity was
                // declared keyless above.
                entity.Property(e => e.Id)
                    .IsRequired()
                    .HasColumnName("ID")
                    .HasColumnType("varchar(255)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Labels)
                    .HasColumnName("LABELS")
                    .HasColumnType("varchar(255)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Liquibase)
                    .HasColumnName("LIQUIBASE")
                    .HasColumnType("varchar(20)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Md5sum)
                    .HasColumnName("MD5SUM")
                    .HasColumnType("varchar(35)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                // The 11 in int(11) is only a display width; it does not limit the value range.
                entity.Property(e => e.Orderexecuted)
                    .HasColumnName("ORDEREXECUTED")
                    .HasColumnType("int(11)");

                entity.Property(e => e.Tag)
                    .HasColumnName("TAG")
                    .HasColumnType("varchar(255)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");
            });

            // The lock table does have a key: the Id property is picked up by EF's naming
            // convention.
            modelBuilder.Entity<Databasechangeloglock>(entity =>
            {
                entity.ToTable("DATABASECHANGELOGLOCK");

                // ValueGeneratedNever stops EF from treating this int key as auto-increment, so
                // callers must set Id themselves before inserting a row.
                entity.Property(e => e.Id)
                    .HasColumnName("ID")
                    .HasColumnType("int(11)")
                    .ValueGeneratedNever();

                // LOCKED is a single-bit column, so the property's CLR type must be one the
                // provider can convert to and from bit(1).
                entity.Property(e => e.Locked)
                    .HasColumnName("LOCKED")
                    .HasColumnType("bit(1)");

                entity.Property(e => e.Lockedby)
                    .HasColumnName("LOCKEDBY")
                    .HasColumnType("varchar(255)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.Lockgranted)
                    .HasColumnName("LOCKGRANTED")
                    .HasColumnType("datetime");
            });

            // Only ID is renamed in this table; every other column takes its property name, so
            // renaming a property changes the column EF expects to find.
            modelBuilder.Entity<DeviceRemark>(entity =>
            {
                entity.ToTable("device_remark");

                // Id is the key by convention; unlike the lock table, no ValueGeneratedNever is
                // set, so EF's default key value generation applies.
                entity.Property(e => e.Id)
                    .HasColumnName("ID")
                    .HasColumnType("bigint(20)");

                // Text fields such as CompanySerial and Remark are capped at 2500 characters by
                // the column type; EF does not check that length before sending the statement.
                entity.Property(e => e.CompanySerial)
                    .HasColumnType("varchar(2500)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.CurrentAllocatedBranchId).HasColumnType("bigint(20)");

                entity.Property(e => e.CurrentAllocatedCompanyId).HasColumnType("bigint(20)");

                entity.Property(e => e.CurrentAllocatedServerGuid)
                    .HasColumnType("varchar(250)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                // IsInternal is int(11) here but bit(1) in entity_remark, so each entity's
                // property type must match its own column.
                entity.Property(e => e.IsInternal).HasColumnType("int(11)");

                entity.Property(e => e.Remark)
                    .HasColumnType("varchar(2500)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                // datetime columns carry no time zone, so values read back have
                // DateTimeKind.Unspecified, even when UTC was written.
                entity.Property(e => e.RemarkDateTime).HasColumnType("datetime");

                entity.Property(e => e.RemarkType)
                    .HasColumnType("varchar(250)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.UserId).HasColumnType("bigint(20)");

                entity.Property(e => e.UserType)
                    .HasColumnType("varchar(250)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");
            });

            modelBuilder.Entity<DeviceRemarkDetail>(entity =>
            {
                entity.ToTable("device_remark_detail");

                // The string Id is the key by convention; HasDefaultValueSql marks it as generated
                // on add, so when it is left unset EF leaves the value to the column default.
                entity.Property(e => e.Id)
                    .HasColumnType("varchar(50)")
                    .HasDefaultValueSql("'uuid()'")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.CurrentAllocatedBranchId).HasColumnType("bigint(20)");

                entity.Property(e => e.CurrentAllocatedCompanyId).HasColumnType("bigint(20)");

                entity.Property(e => e.CurrentAllocatedServerGuid)
                    .HasColumnType("varchar(250)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                // EntityRemarkId has the same varchar(50) shape as entity_remark's Id, but with no
                // foreign key configured, EF neither checks nor loads the row it names.
                entity.Property(e => e.EntityRemarkId)
                    .HasColumnType("varchar(50)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");
            });

            modelBuilder.Entity<DeviceRemarkType>(entity =>
            {
                // The key property is Guid rather than Id, so convention would not find it and it
                // is declared here. PRIMARY is the name MySQL and MariaDB always give a primary
                // key.
                entity.HasKey(e => e.Guid)
                    .HasName("PRIMARY");

                entity.ToTable("device_remark_type");

                entity.Property(e => e.Guid)
                    .HasColumnName("GUID")
                    .HasColumnType("varchar(50)")
                    .HasDefaultValueSql("'uuid()'")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                // WorkspaceId is the only required column besides the key, so inserting a type
                // with a null WorkspaceId fails at the database.
                entity.Property(e => e.WorkspaceId)
                    .IsRequired()
                    .HasColumnType("varchar(250)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");
            });

            modelBuilder.Entity<EntityRemark>(entity =>
            {
                entity.ToTable("entity_remark");

                // Like device_remark_detail, this string Id is the convention key and is marked as
                // generated on add through its default value SQL.
                entity.Property(e => e.Id)
                    .HasColumnType("varchar(50)")
                    .HasDefaultValueSql("'uuid()'")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                // EntityType and EntityTypeId are free text; nothing in this model ties them to
                // another table.
                entity.Property(e => e.EntityType)
                    .HasColumnType("varchar(250)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.EntityTypeId)
                    .HasColumnType("varchar(250)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                // Here IsInternal is a single bit, unlike the int(11) column of the same name in
                // device_remark.
                entity.Property(e => e.IsInternal).HasColumnType("bit(1)");

                entity.Property(e => e.Remark)
                    .HasColumnType("varchar(2500)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                entity.Property(e => e.RemarkDateTime).HasColumnType("datetime");

                entity.Property(e => e.RemarkType)
                    .HasColumnType("varchar(250)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");

                // UserId is a bigint with no relationship configured, so it is stored as a plain
                // number.
                entity.Property(e => e.UserId).HasColumnType("bigint(20)");

                entity.Property(e => e.UserType)
                    .HasColumnType("varchar(250)")
                    .HasCharSet("utf8mb3")
                    .HasCollation("utf8mb3_unicode_ci");
            });
        }
    }
}
