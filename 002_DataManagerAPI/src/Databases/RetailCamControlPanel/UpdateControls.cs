/*
 * Holds one named control and its value, both as text, keyed by Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class UpdateControls {
        public long Id { get; set; }
        public string Control { get; set; }
        public string Value { get; set; }
    }
}
