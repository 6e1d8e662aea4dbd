/*
 * Row attaching an email outpost server record to one company by CompanyId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class CompanyEmailOutpostServers {
        public long Id { get; set; }
        public long CompanyId { get; set; }
    }
}
