/*
 * Carries a company id, as a long that cannot be null.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class SiteHourlyDataView {
        public long CompanyId { get; set; }
    }
}
