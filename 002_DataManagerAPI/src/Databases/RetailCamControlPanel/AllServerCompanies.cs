/*
 * A company on one server, with its name, reseller id and deactivation flag besides the row's Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AllServerCompanies {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public string CompanyName { get; set; }
        public long ResellerId { get; set; }
        public bool IsDeactivated { get; set; }
    }
}
