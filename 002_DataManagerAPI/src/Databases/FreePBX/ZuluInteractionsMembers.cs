/*
 * Holds three strings (Linkedid, InteractionId and Type), with no logic.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluInteractionsMembers
    {
        public string Linkedid { get; set; }
        public string InteractionId { get; set; }
        public string Type { get; set; }
    }
}
