/*
 * Mirrors UsermanGroupsSettings, with an int Uid in place of Gid; Val is a byte array.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class UsermanUsersSettings
    {
        public int Uid { get; set; }
        public string Module { get; set; }
        public string Key { get; set; }
        public Byte[] Val { get; set; }
        public string Type { get; set; }
    }
}
