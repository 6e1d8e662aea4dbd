/*
 * Entity row for alert rules that exposes only a long Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AlertRules {
        public long Id { get; set; }
    }
}
