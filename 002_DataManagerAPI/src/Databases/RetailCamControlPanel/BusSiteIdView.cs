/*
 * Maps a serial to a branch and a bus; both are nullable, so a serial may carry neither.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BusSiteIdView {
        public string Serial { get; set; }
        public Nullable<long> BranchId { get; set; }
        public Nullable<System.Guid> BusId { get; set; }
    }
}
