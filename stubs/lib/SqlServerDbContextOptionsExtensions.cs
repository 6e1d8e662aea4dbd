// Stand-in for Microsoft.EntityFrameworkCore.SqlServer's UseSqlServer: no SQL Server runs here, so the
// contexts written for SQL Server are handed to the MariaDB server through MySql.EntityFrameworkCore.
// The connection string that DBConnection builds for a SQL entry is taken as it is.
using MySql.EntityFrameworkCore.Extensions;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString)
        {
            return optionsBuilder.UseMySQL(connectionString);
        }

        public static DbContextOptionsBuilder<TContext> UseSqlServer<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, string connectionString)
            where TContext : DbContext
        {
            return optionsBuilder.UseMySQL(connectionString);
        }
    }
}
