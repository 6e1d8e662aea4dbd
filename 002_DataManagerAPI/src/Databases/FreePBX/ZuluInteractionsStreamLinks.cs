/*
 * Pairs a string StreamId with a string Link, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluInteractionsStreamLinks
    {
        public string StreamId { get; set; }
        public string Link { get; set; }
    }
}
