/*
 * Groups two strings and an int PinsetsId as settable properties, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class PinsetUsage
    {
        public string Dispname { get; set; }
        public string ForeignId { get; set; }
        public int PinsetsId { get; set; }
    }
}
