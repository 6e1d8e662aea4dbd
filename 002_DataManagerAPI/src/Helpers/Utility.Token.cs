using System;

namespace DataManagerAPI.Helpers
{
    public static partial class Utility
    {
        /// <summary>
        /// The date an access token carries when it was issued without an expiration (the JSON had none): such a
        /// token does not expire.
        /// </summary>
        public static DateTime DefaultDateTime()
        {
            return default(DateTime);
        }
    }
}
