using System;
using System.Linq;
using FensaTix.v3.Domain.Objects;
using Newtonsoft.Json.Linq;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// The roles of Keycloak's realm: their permissions (composite roles) and each user's role.
    /// </summary>
    public class RoleManager
    {
        /// <summary>
        /// The roles a user of this server has one of (Users.UserRole).
        /// </summary>
        private static readonly string[] UserRoles = { "superadmin", "admin", "user" };

        public object GetRolePermissionsByName(string roleName)
        {
            return KeycloakAdmin.GetRoleComposites(roleName).Select(role => (string)role["name"]).ToList();
        }

        /// <summary>
        /// Gives the user's Keycloak account the user's role (Users.UserRole) in place of any other user role.
        /// </summary>
        public void PatchUserRole(User user)
        {
            JObject account = user.KeycloakInfo ?? throw new Exception("User not exists in Keycloak");
            string accountId = (string)account["id"];
            JArray current = KeycloakAdmin.GetUserRealmRoles(accountId);
            var otherRoles = new JArray(current.Where(role => UserRoles.Contains((string)role["name"]) && (string)role["name"] != user.Role));
            if (otherRoles.Count > 0)
            {
                KeycloakAdmin.RemoveUserRealmRoles(accountId, otherRoles);
            }
            if (!current.Any(role => (string)role["name"] == user.Role))
            {
                KeycloakAdmin.AddUserRealmRoles(accountId, new JArray(KeycloakAdmin.GetRole(user.Role)));
            }
        }
    }
}
