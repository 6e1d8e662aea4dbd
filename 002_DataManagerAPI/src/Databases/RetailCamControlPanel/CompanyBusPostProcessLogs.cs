/*
 * Log row for a company's bus post-processing on a server: integer status, message, file URL, when
 * it was processed and when it was triggered.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class CompanyBusPostProcessLogs {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string ServerGuid { get; set; }
        public int Status { get; set; }
        public string Message { get; set; }
        public string FileUrl { get; set; }
        public System.DateTime ProcessedDate { get; set; }
        public System.DateTime TriggerDateTime { get; set; }
    }
}
