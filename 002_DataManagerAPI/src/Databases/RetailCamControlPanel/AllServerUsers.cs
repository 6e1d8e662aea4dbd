/*
 * A user account of a company on one server, with its user name, email, hashed password and salt.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AllServerUsers {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string PasswordHashed { get; set; }
        public string Salt { get; set; }
    }
}
