/*
 * Flags whether a company needs bus post-processing, with the row's creation date.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class CompanyBusPostProcesses {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public bool NeedPostProcess { get; set; }
        public System.DateTime CreatedDate { get; set; }
    }
}
