/*
 * Link row pairing a LocationId with an AreaId; the context configures no relationship for either.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class LocationAreaLinks {
        public long Id { get; set; }
        public long LocationId { get; set; }
        public long AreaId { get; set; }
    }
}
