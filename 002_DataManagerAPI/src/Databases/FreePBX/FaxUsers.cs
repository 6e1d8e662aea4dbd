/*
 * Holds four strings, User plus three fax settings, all of them text and none typed as flags.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class FaxUsers
    {
        public string User { get; set; }
        public string Faxenabled { get; set; }
        public string Faxemail { get; set; }
        public string Faxattachformat { get; set; }
    }
}
