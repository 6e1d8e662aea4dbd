/*
 * A company's dashboard tag row, keyed on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ReportDashboardTags {
        public long Id { get; set; }
        public long CompanyId { get; set; }
    }
}
