/*
 * Holds eight string properties, Id among them, so none of them is numeric and any of them may be
 * null.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Emergencydevices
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
