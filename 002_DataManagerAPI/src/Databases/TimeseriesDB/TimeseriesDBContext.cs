using System.Threading.Tasks;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Databases.TimeseriesDB
{
    /// <summary>
    /// The time-series store that the bus export pushes the RetailCamControlPanel bus rows to (stations, ticket
    /// sales), on the Config.json connection "TimeseriesDBDF".
    /// </summary>
    public partial class TimeseriesDBContext : DbContext
    {
        /// <summary>
        /// Parameterless constructor leaves options unset, so OnConfiguring supplies the connection.
        /// </summary>
        public TimeseriesDBContext()
        {
        }

        public TimeseriesDBContext(DbContextOptions<TimeseriesDBContext> options)
            : base(options)
        {
        }

        public virtual DbSet<BusTicketSalesDatas> BusTicketSalesDatas { get; set; }
        public virtual DbSet<BusTripStations> BusTripStations { get; set; }

        /// <summary>
        /// Writes the added rows; the number of rows written.
        /// </summary>
        public Task<int> SaveTableAsync()
        {
            return SaveChangesAsync();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseMySQL(DBConnection.Connect("TimeseriesDBDF"));
            }
        }
    }
}
