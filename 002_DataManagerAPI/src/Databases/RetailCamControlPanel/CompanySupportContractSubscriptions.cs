/*
 * A company's support-contract plan subscription on a server, started at a UTC time and ended once
 * EndedUtcDateTime is set.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class CompanySupportContractSubscriptions {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long PlanId { get; set; }
        public System.DateTime StartedUtcDateTime { get; set; }
        public Nullable<System.DateTime> EndedUtcDateTime { get; set; }
    }
}
