/*
 * A named bus station belonging to one company, keyed by a Guid.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BusStations {
        public System.Guid Id { get; set; }
        public long CompanyId { get; set; }
        public string Name { get; set; }
    }
}
