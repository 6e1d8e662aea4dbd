namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BusRoutes {
        public System.Guid Id { get; set; }
        public long CompanyId { get; set; }
        public bool IsActive { get; set; }
        public int IsDeleted { get; set; }
    }
}
