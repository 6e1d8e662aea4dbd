/*
 * Holds JWT validation settings (audience, issuer and secret) and a token string paired with its
 * expiration time.
 */
using System;

namespace DataManagerAPI.ViewModels
{
    public class JwtTokenObject
    {
        public string ValidAudience { get; set; }
        public string ValidIssuer { get; set; }
        public string Secret { get; set; }
    }

    public class JwtTokenVM
    {
        public string jwtToken { get; set; }
        public DateTime expiration { get; set; }
    }
}
