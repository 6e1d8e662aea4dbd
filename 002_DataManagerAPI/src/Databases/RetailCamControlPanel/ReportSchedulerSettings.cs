/*
 * A schedule for sending one report (ReportId) of a company: a frequency code and value, the
 * schedule time, an active flag, an output template, the recipients as text and a report period
 * code.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class ReportSchedulerSettings {
        public long Id { get; set; }
        public string Name { get; set; }
        public long ReportId { get; set; }
        public long Frequency { get; set; }
        public string FrequencyValue { get; set; }
        public System.DateTime Schedule { get; set; }
        public bool Active { get; set; }
        public string OutputTemplate { get; set; }
        public string Recipients { get; set; }
        public long ReportPeriod { get; set; }
        public long CompanyId { get; set; }
    }
}
