/*
 * View row of a company's tag types; the context maps it to a view and never generates Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ReportDashboardTagTypeView {
        public long Id { get; set; }
        public long CompanyId { get; set; }
    }
}
