/*
 * Maps a manufacturing product code to the name shown for it, keyed on Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ProductDetails {
        public long Id { get; set; }
        public string ManufacturingProductCode { get; set; }
        public string ProductDisplayName { get; set; }
    }
}
