/*
 * Minimal row tying a record Id to one area by AreaId; nothing else is declared.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaAppPermissions {
        public long Id { get; set; }
        public long AreaId { get; set; }
    }
}
