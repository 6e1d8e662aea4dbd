/*
 * A bus trip station row with only a Guid key and an active flag.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BusTripStations {
        public System.Guid Id { get; set; }
        public bool IsActive { get; set; }
    }
}
