using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using Newtonsoft.Json.Linq;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// A user of this server, with its account in Keycloak.
    /// </summary>
    public class User
    {
        public long Id { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public string CompanyCode { get; set; }

        public User(long userId)
        {
            GetUserInfo(userId);
        }

        protected virtual void GetUserInfo(long userId)
        {
            Users info = new UsersRepository().GetOne(user => user.Id == userId);
            if (null == info) throw new Exception("User not found");

            Id = info.Id;
            Username = info.UserName;
            Email = info.Email;
            Name = info.Name;
            Role = info.UserRole;
            CompanyCode = info.CompanyCode;
        }

        /// <summary>
        /// The user's Keycloak account (a user representation), null when Keycloak has no user of this name.
        /// </summary>
        public JObject KeycloakInfo => _keycloakInfo ??= KeycloakAdmin.FindUser(Username);
        private JObject _keycloakInfo;
    }
}
