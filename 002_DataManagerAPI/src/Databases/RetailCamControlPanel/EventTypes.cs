/*
 * A named event type with a long Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class EventTypes {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
