/*
 * Read shape giving an area group type's Guid id with its owning CompanyId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaGroupTypeView {
        public System.Guid AreaGroupTypeId { get; set; }
        public long CompanyId { get; set; }
    }
}
