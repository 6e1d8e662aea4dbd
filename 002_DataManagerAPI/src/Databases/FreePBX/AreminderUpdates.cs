/*
 * Mutable record of a Uri with an optional Delete flag, an Update int and an optional Lastupdate.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public partial class AreminderUpdates
    {
        public int Id { get; set; }
        public string Uri { get; set; }
        public bool? Delete { get; set; }
        public int Update { get; set; }
        public int? Lastupdate { get; set; }
    }
}
