/*
 * Holds the strings Id, InteractionId and MemberId, a nullable int ZuluId, an int When and a
 * string Type.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluInteractionsStreams
    {
        public string Id { get; set; }
        public string InteractionId { get; set; }
        public string MemberId { get; set; }
        public int? ZuluId { get; set; }
        public int When { get; set; }
        public string Type { get; set; }
    }
}
