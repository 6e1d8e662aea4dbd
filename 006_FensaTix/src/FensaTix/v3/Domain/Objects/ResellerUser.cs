/*
 * Passes the id to the User base and overrides GetUserInfo to fill the inherited fields from a
 * reseller portal user record.
 */
using FensaTix.Repository.ResellerPortal;
using System;
using System.Linq;


namespace FensaTix.v3.Domain.Objects
{
    public class ResellerUser : User
    {

        public ResellerUser(long userId) : base(userId) { }

        protected override void GetUserInfo(long userId)
        {
            var _ = new ResellerPortal_UsersRepository();
            var info = _.GetWhere(user => user.Id == userId).FirstOrDefault();
            // An unknown id throws instead of leaving the inherited fields unset.
            if (null == info) throw new Exception("User not found");

            Id = info.Id;
            Username = info.UserName;
            Email = info.EmailAddress;
            Name = info.DisplayName;
        }
    }
}
