/*
 * Location and device strings with a nullable base channel number and a Type string.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class DahdiConfiguredLocations
    {
        public string Location { get; set; }
        public string Device { get; set; }
        public int? Basechan { get; set; }
        public string Type { get; set; }
    }
}
