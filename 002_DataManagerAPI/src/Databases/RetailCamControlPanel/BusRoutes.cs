namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BusRoutes {
        public System.Guid Id { get; set; }
        public long CompanyId { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// A number rather than a bool: the bus export compares it with 0.
        /// </summary>
        public int IsDeleted { get; set; }
    }
}
