/*
 * Holds a string DeviceId paired with an int ParkplusId, with no behavior.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ParkplusDevice
    {
        public string DeviceId { get; set; }
        public int ParkplusId { get; set; }
    }
}
