namespace FensaTix.Utility
{
    /// <summary>
    /// The user behind a request's tokens.
    /// </summary>
    public static class UserAccessUtility
    {
        /// <summary>
        /// The UserID of the AToken (hex of the JSON AccessToken); a missing or unreadable token is refused.
        /// </summary>
        public static long GetUserId(string aToken)
        {
            var accessToken = TORTELIOUtility.DecryptAToken(aToken);
            if (accessToken == null)
            {
                throw new TORTELIOException.TORTELIOException("Invalid AToken.", 401);
            }
            return accessToken.UserID;
        }
    }
}
