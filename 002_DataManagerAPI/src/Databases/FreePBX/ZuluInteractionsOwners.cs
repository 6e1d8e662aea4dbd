/*
 * Pairs a string InteractionId with an int UsermanId, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluInteractionsOwners
    {
        public string InteractionId { get; set; }
        public int UsermanId { get; set; }
    }
}
