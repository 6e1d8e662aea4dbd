/*
 * Turns a hex-encoded access token into a UserDetails holding that user's permission IDs. The hex
 * becomes bytes, the bytes are read as UTF-16 text, and that text is parsed as JSON into an
 * AccessToken whose UserID goes to GetUserPermissions. A null or empty token returns a UserDetails
 * with PermissionList unassigned.
 */
using IAMModule_Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace IAMModule
{
    /// <summary>
    /// IdentityServivce containing Authentication and Authorization function....
    /// </summary>
    public class IdentityService
    {
        /// <summary>
        /// This method will authorise the user detail and return the user object 
        /// </summary>
        /// <param name="EncryptedAccessToken"></param>
        /// <returns></returns>
        public UserDetails GetUser(string EncryptedAccessToken)
        {
            UserDetails _objUser = new UserDetails();
            if (EncryptedAccessToken != "" && EncryptedAccessToken != null)
            {
                List<long> permissionList = new List<long>();
                // decrypted access token value 
                string DeccryptedAccessToken = Convert_HexvalueToStringvalue(EncryptedAccessToken, Encoding.Unicode);
                AccessToken _objAccessToken = JsonConvert.DeserializeObject<AccessToken>(DeccryptedAccessToken);
                AuthorizationService auth = new AuthorizationService();
                permissionList = auth.GetUserPermissions(_objAccessToken.UserID);
                _objUser.PermissionList = permissionList;

            }
            return _objUser;
        }

        public static string Convert_HexvalueToStringvalue(string hexvalue, System.Text.Encoding encoding)
        {
            // A null hexvalue counts as length 0 and decodes to an empty string.
            int NumberChars = hexvalue == null ? 0 : hexvalue.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (var i = 0; i < NumberChars; i += 2)
            {
                // Each pair of hex digits becomes one byte: "4100" gives 0x41, 0x00, which UTF-16
                // decoding reads as "A". An odd length throws on the last Substring, and a non-hex
                // digit throws FormatException.
                bytes[i / 2] = Convert.ToByte(hexvalue.Substring(i, 2), 16);
            }
            return encoding.GetString(bytes);
        }
    }
}
