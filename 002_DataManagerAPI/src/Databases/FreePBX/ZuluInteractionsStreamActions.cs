/*
 * Pairs a string StreamId and an int ZuluId with the bools Seen and Archived, both defaulting to
 * false.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluInteractionsStreamActions
    {
        public string StreamId { get; set; }
        public int ZuluId { get; set; }
        public bool Seen { get; set; }
        public bool Archived { get; set; }
    }
}
