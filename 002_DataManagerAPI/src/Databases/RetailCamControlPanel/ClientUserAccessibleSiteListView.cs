/*
 * Read shape pairing a UserId with a CompanyId; it declares no key property.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ClientUserAccessibleSiteListView {
        public long UserId { get; set; }
        public long CompanyId { get; set; }
    }
}
