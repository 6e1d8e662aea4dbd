/*
 * Holds an int Id, six strings and a 16-bit Active value as settable properties.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class SysadminFail2ban
    {
        public int Id { get; set; }
        public string FilterOwner { get; set; }
        public string FilterRule { get; set; }
        public string Logpath { get; set; }
        public string OptName { get; set; }
        public string OptPort { get; set; }
        public string OptProtocol { get; set; }
        /// <summary>
        /// Active is an Int16, not a bool, so it can hold any value from -32768 to 32767 and
        /// defaults to 0.
        /// </summary>
        public Int16 Active { get; set; }
    }
}
