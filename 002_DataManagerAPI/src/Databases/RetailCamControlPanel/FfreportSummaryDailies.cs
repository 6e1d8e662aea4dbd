/*
 * Entity reached through the context's FfreportSummaryDailies set, keyed on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FfreportSummaryDailies {
        public long Id { get; set; }
    }
}
