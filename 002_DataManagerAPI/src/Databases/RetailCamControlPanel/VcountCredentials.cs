/*
 * Holds one company code with a user name, password and time zone name, all as plain strings.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class VcountCredentials {
        public long Id { get; set; }
        public string CompanyCode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Timezone { get; set; }
    }
}
