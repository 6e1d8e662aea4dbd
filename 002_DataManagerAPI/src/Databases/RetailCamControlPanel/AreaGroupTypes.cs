/*
 * Area group type keyed by a Guid and scoped to one company; Ffareas.AreaGroupTypeId holds the
 * same Guid type.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaGroupTypes {
        public System.Guid Id { get; set; }
        public long CompanyId { get; set; }
    }
}
