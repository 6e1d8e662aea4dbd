/*
 * This declaration holds only a long Id; being partial, the class may gain members in other
 * declarations.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class CounterAllocationHistories {
        public long Id { get; set; }
    }
}
