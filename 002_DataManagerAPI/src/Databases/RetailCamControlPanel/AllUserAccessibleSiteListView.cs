/*
 * Read shape pairing a CompanyId with a ServerGuid string; it declares no key property.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AllUserAccessibleSiteListView {
        public long CompanyId { get; set; }
        public string ServerGuid { get; set; }
    }
}
