/*
 * A company's dashboard tag type row, keyed on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ReportDashboardTagTypes {
        public long Id { get; set; }
        public long CompanyId { get; set; }
    }
}
