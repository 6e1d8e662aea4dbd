/*
 * Stores the strings Keyword and Data with two bool flags, Seq and Type.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class Sipsettings
    {
        public string Keyword { get; set; }
        public bool Seq { get; set; }
        public bool Type { get; set; }
        public string Data { get; set; }
    }
}
