/*
 * Health-check summary for one company server. TechnicalAccountManager is nullable, so a record
 * may have none.
 */
using System;

namespace Service.ViewModel
{
    public class ProjectHealthCheckDetailVM
    {
        public long CompanyId { get; set; }
        public Guid Serverguid { get; set; }
        public long? TechnicalAccountManager { get; set; }
        public string IssueSummary { get; set; }
        public string ActionPlan { get; set; }
    }
}
