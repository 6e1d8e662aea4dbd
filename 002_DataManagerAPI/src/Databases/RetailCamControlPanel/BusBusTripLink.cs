/*
 * Ties a device serial to a bus trip on a given date, keyed by a Guid.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BusBusTripLink {
        public System.Guid Id { get; set; }
        public System.Guid BusTripId { get; set; }
        public string Serial { get; set; }
        public System.DateTime Date { get; set; }
    }
}
