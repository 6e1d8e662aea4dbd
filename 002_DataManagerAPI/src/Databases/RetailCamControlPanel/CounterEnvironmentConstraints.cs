/*
 * An environment constraint row for one counter, matched by its Serial string.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class CounterEnvironmentConstraints {
        public long Id { get; set; }
        public string Serial { get; set; }
    }
}
