/*
 * Bundles an email and password with login source and user type enums, string Status and Message
 * fields, and the server guid, company id and user id, all in one object.
 */
using VelbeMex.Enums;

namespace VelbeMex.ViewModel.IAMModule
{
    public class IAMSetPasswordVM
    {
        public string Email { get; set; }

        public string Password { get; set; }
        public LoginSource LoginSource { get; set; }

        public UserType UserType { get; set; }

        public string Status { get; set; }
        public string Message { get; set; }

        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long UserId { get; set; }

    }
}
