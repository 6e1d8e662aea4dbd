/*
 * Holds a site tag row with a long id as its identifier.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class SiteTags {
        public long Id { get; set; }
    }
}
