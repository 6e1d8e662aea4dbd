/*
 * Holds three strings: Page, Id and Status.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class FaxproHookCore
    {
        public string Page { get; set; }
        public string Id { get; set; }
        public string Status { get; set; }
    }
}
