/*
 * A log row holding a UserId, keyed on Id by EF Core convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class GeneralActionLogs {
        public long Id { get; set; }
        public long UserId { get; set; }
    }
}
