/*
 * Log record of a user login, carrying company, server and user ids plus the enum login source,
 * activity type and user type.
 */
using VelbeMex.Enums;
using VelbeMex.ViewModel;

namespace VelbeMex.LogViewModel
{
    public class UserLoginActivityLogVM : LogBaseVM
    {
        public long CompanyId { get; set; }

        public string ServerGuid { get; set; }

        public long UserId { get; set; }

        public LoginSource LoginSource { get; set; }

        public UserActivityType LoginType { get; set; }

        public UserType UserType { get; set; }

        /// <summary>
        /// A separate property from the inherited string Status, which it hides.
        /// </summary>
        public string Status { get; set; }

        public string Message { get; set; }
    }
}
