/*
 * Holds the ints Id and ZuluId, the strings Type, NotifyToken and VoipToken, and a nullable int
 * RefreshedAt.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluMobileTokens
    {
        public int Id { get; set; }
        public int ZuluId { get; set; }
        public string Type { get; set; }
        public string NotifyToken { get; set; }
        public string VoipToken { get; set; }
        public int? RefreshedAt { get; set; }
    }
}
