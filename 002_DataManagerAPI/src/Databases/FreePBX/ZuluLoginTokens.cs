/*
 * Holds the strings Token and WebsocketSession with the nullable Uid, Temp and Expires, each null
 * by default.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluLoginTokens
    {
        public string Token { get; set; }
        public int? Uid { get; set; }
        public bool? Temp { get; set; }
        public int? Expires { get; set; }
        public string WebsocketSession { get; set; }
    }
}
