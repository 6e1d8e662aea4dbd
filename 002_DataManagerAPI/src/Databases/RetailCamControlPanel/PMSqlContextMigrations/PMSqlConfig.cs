using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Databases.RetailCamControlPanel.PMSqlContextMigrations
{
    /// <summary>
    /// The migration settings of the RetailCamControlPanel (SQL) context.
    /// </summary>
    public static class PMSqlConfig
    {
        /// <summary>
        /// The options of RetailCamControlPanelContext on its configured connection.
        /// </summary>
        public static DbContextOptions<RetailCamControlPanelContext> MigrationSettings()
        {
            return new DbContextOptionsBuilder<RetailCamControlPanelContext>().UseSqlServer(DBConnection.Connect("RetailCamControlPanelDF")).Options;
        }
    }
}
