/*
 * Read shape placing an area inside its branch and company, one row per AreaId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaGroupView {
        public long AreaId { get; set; }
        public long BranchId { get; set; }
        public long CompanyId { get; set; }
    }
}
