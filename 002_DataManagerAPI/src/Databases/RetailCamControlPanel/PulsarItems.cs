/*
 * Row keyed on RowId, which the context declares explicitly.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class PulsarItems {
        public long RowId { get; set; }
    }
}
