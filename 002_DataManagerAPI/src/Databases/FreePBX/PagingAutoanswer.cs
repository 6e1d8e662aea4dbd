/*
 * Holds Useragent, Var and Setting strings, and nothing more.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class PagingAutoanswer
    {
        public string Useragent { get; set; }
        public string Var { get; set; }
        public string Setting { get; set; }
    }
}
