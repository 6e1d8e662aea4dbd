/*
 * A custom dashboard widget row; this declaration holds only its Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class CustomDashboardWidgets {
        public long Id { get; set; }
    }
}
