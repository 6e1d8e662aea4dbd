/*
 * Liquibase's lock row, whose Locked, Lockgranted and Lockedby are set while a migration holds it.
 */
using System;

namespace FensaTix.Database.Remark
{
    public partial class Databasechangeloglock
    {
        public int Id { get; set; }
        public bool Locked { get; set; }
        public DateTime? Lockgranted { get; set; }
        public string Lockedby { get; set; }
    }
}
