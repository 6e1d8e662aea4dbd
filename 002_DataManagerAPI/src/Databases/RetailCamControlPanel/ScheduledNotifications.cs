/*
 * Partial record class whose only declared member is a long Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ScheduledNotifications {
        public long Id { get; set; }
    }
}
