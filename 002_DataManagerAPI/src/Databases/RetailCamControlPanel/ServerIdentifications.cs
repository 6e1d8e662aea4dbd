/*
 * Record holding one identifier, kept as a string rather than a System.Guid.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ServerIdentifications {
        public string Guid { get; set; }
    }
}
