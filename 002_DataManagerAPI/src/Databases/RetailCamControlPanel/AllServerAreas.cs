/*
 * An area of a company's branch on one server, with its own AreaId, name and code besides the
 * row's Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AllServerAreas {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public long AreaId { get; set; }
        public string AreaName { get; set; }
        public string AreaCode { get; set; }
    }
}
