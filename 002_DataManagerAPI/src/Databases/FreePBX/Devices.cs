/*
 * One device keyed by a string Id. It carries its technology, dial string, type, user and
 * description, plus EmergencyCid and HintOverride strings; none of these values is checked here.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class Devices
    {
        public string Id { get; set; }
        public string Tech { get; set; }
        public string Dial { get; set; }
        public string Devicetype { get; set; }
        public string User { get; set; }
        public string Description { get; set; }
        public string EmergencyCid { get; set; }
        public string HintOverride { get; set; }
    }
}
