/*
 * View row of a company's tags, mapped to a view whose Id is never generated.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ReportDashboardTagView {
        public long Id { get; set; }
        public long CompanyId { get; set; }
    }
}
