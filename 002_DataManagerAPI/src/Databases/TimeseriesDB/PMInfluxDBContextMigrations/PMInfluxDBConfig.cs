using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Databases.TimeseriesDB.PMInfluxDBContextMigrations
{
    /// <summary>
    /// The migration settings of the time-series context.
    /// </summary>
    public static class PMInfluxDBConfig
    {
        /// <summary>
        /// The options of TimeseriesDBContext on its configured connection.
        /// </summary>
        public static DbContextOptions<TimeseriesDBContext> MigrationSettings()
        {
            return new DbContextOptionsBuilder<TimeseriesDBContext>().UseMySQL(DBConnection.Connect("TimeseriesDBDF")).Options;
        }
    }
}
