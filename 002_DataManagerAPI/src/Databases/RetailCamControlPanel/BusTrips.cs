namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BusTrips {
        public System.Guid Id { get; set; }
        public System.Guid BusRouteId { get; set; }
        public System.DateTime Date { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// A number rather than a bool: the bus export compares it with 0.
        /// </summary>
        public int IsDeleted { get; set; }
    }
}
