/*
 * Read shape listing devices by serial with name, server, company, branch, a verification flag and
 * the last allocation and heartbeat times.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class DeviceListView {
        public string Serial { get; set; }
        public string CameraName { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public bool IsVerified { get; set; }
        public Nullable<System.DateTime> LastAllocationDateTime { get; set; }
        public Nullable<System.DateTime> LastHeartBeatDateTime { get; set; }
        /// <summary>
        /// TunedDate is not nullable, unlike the two times above, so every row carries one.
        /// </summary>
        public System.DateTime TunedDate { get; set; }
    }
}
