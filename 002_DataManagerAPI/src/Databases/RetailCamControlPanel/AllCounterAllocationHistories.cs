/*
 * One allocation event of a counter, identified by its company serial, to a company's branch on a
 * server. It records the allocation type and when the event occurred, with the branch code and
 * name copied onto the row.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class AllCounterAllocationHistories {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string CounterCompanySerial { get; set; }
        public int AllocationType { get; set; }
        public System.DateTime OccuredDateTime { get; set; }
    }
}
