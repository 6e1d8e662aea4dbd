/*
 * Holds User and Device as 64-bit integers, plus an int Certid.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluSoftphones
    {
        public Int64 User { get; set; }
        public Int64 Device { get; set; }
        public int Certid { get; set; }
    }
}
