/*
 * Health check log record for a company on a server.
 */
namespace VelbeMex.ViewModel
{
    public class ProjectHealthCheckDetailVM : LogBaseVM
    {
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
    }
}
