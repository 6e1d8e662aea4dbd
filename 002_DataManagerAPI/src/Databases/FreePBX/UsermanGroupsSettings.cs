/*
 * Holds a byte-array Val with an int Gid, the strings Module and Key, and a string Type.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class UsermanGroupsSettings
    {
        public int Gid { get; set; }
        public string Module { get; set; }
        public string Key { get; set; }
        public Byte[] Val { get; set; }
        public string Type { get; set; }
    }
}
