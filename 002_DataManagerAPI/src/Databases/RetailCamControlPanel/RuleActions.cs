/*
 * Partial record class declaring one member, a long Id property.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class RuleActions {
        public long Id { get; set; }
    }
}
