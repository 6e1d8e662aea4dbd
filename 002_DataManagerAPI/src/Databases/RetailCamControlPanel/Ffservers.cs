/*
 * A server row: its GUID as text, a display name and an address, keyed on Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class Ffservers {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public string ServerName { get; set; }
        public string ServerAddress { get; set; }
    }
}
