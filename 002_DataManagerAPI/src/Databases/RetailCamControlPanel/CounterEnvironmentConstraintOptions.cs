/*
 * Declares just an Id key here; being partial, the class may gain members in other declarations.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class CounterEnvironmentConstraintOptions {
        public long Id { get; set; }
    }
}
