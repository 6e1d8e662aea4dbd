/*
 * Holds an int Id, a nullable long Time, a nullable short StatusId, and the strings Version and
 * Status.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class SysadminUpdateLog
    {
        public int Id { get; set; }
        public long? Time { get; set; }
        public string Version { get; set; }
        public short? StatusId { get; set; }
        public string Status { get; set; }
    }
}
