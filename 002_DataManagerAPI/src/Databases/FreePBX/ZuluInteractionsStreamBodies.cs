/*
 * Holds a byte-array Body and a string Searchable alongside a string StreamId.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluInteractionsStreamBodies
    {
        public string StreamId { get; set; }
        public byte[] Body { get; set; }
        public string Searchable { get; set; }
    }
}
