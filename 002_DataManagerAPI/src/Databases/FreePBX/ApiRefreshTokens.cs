/*
 * Mutable record linking a token string to an AccessToken string, with int expiry and access
 * values.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class ApiRefreshTokens
    {
        public string Token { get; set; }
        public string AccessToken { get; set; }
        public int Expiry { get; set; }
        public string IpAddress { get; set; }
        public int LastAccessed { get; set; }
    }
}
