/*
 * Entity reached through the context's FfcameraVersions set, keyed on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FfcameraVersions {
        public long Id { get; set; }
    }
}
