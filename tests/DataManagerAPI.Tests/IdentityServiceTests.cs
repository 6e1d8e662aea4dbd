/*
 * Checks IdentityService.GetUser, which takes an access token as the hex of the UTF-16 bytes of a
 * JSON object and returns the user's PermissionList. It gives permissions for a known user, an
 * empty list for an unknown one, and null for an empty token.
 */
using System;
using System.Text;
using IAMModule;
using Xunit;

namespace DataManagerAPI.Tests
{
    public class IdentityServiceTests
    {
        private static string HexOfUnicode(string text)
        {
            // Encoding.Unicode is UTF-16 little-endian, so { becomes the hex 7B00.
            return Convert.ToHexString(Encoding.Unicode.GetBytes(text));
        }

        [Fact]
        public void GetUser_DecodesTheHexAccessTokenIntoTheUsersPermissions()
        {
            var user = new IdentityService().GetUser(HexOfUnicode("{\"UserID\":1}"));
            Assert.Contains(1L, user.PermissionList);
            Assert.Contains(32L, user.PermissionList);
        }

        [Fact]
        public void GetUser_GivesNoPermissionsForAnUnknownUserOrNoToken()
        {
            Assert.Empty(new IdentityService().GetUser(HexOfUnicode("{\"UserID\":987654321}")).PermissionList);
            Assert.Null(new IdentityService().GetUser("").PermissionList);
        }
    }
}
