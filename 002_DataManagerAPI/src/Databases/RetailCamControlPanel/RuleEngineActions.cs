/*
 * Record linking an action to a rule through RuleId, with a gateway number and payload text.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class RuleEngineActions {
        public long Id { get; set; }
        public long RuleId { get; set; }
        public int Gateway { get; set; }
        public string Payload { get; set; }
    }
}
