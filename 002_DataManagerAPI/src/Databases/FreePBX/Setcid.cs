/*
 * Holds an int CidId with four strings, including Dest, and has no behavior.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class Setcid
    {
        public int CidId { get; set; }
        public string CidName { get; set; }
        public string CidNum { get; set; }
        public string Description { get; set; }
        public string Dest { get; set; }
    }
}
