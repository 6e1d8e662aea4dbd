/*
 * Link row keyed on RowId, which the context declares because convention would not find it.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class MagicMirrorCompanyLinks {
        public long RowId { get; set; }
    }
}
