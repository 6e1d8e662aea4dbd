namespace FensaTix.Database.CentralServerControl
{
    /// <summary>
    /// A stored query of the dashboard reports; nothing reads its columns yet, so only its key is mapped.
    /// </summary>
    public partial class DevexpressDashboardReportQueries
    {
        public long Id { get; set; }
    }
}
