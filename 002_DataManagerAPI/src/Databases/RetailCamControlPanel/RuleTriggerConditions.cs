/*
 * Partial record class declaring a single long Id property.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class RuleTriggerConditions {
        public long Id { get; set; }
    }
}
