/*
 * Holds the strings WebsocketSession and Token, the ints Uid and ConnectTime, and three client
 * strings; only the strings can be null.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class ZuluTokens
    {
        public string WebsocketSession { get; set; }
        public int Uid { get; set; }
        public string Token { get; set; }
        public string ClientVersion { get; set; }
        public int ConnectTime { get; set; }
        public string ClientIp { get; set; }
        public string ClientType { get; set; }
    }
}
