/*
 * Holds one row of a user listing with company and reseller details. Every value-type field is
 * non-nullable, so unset numbers read 0.
 */
using FensaTix.TORTELIOEnum;
using System;

namespace FensaTix.v3.Domain.Objects
{
    public class UserListModel
    {
        public long UserId { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Defaults to DateTime.MinValue when never set.
        /// </summary>
        public DateTime LastLoginDateTime { get; set; }
        public string UserRole { get; set; }
        public string Email { get; set; }
        public long CompanyId { get; set; }
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
        public long PatchToKCState { get; set; }
        public long ResellerId { get; set; }
    }
}
