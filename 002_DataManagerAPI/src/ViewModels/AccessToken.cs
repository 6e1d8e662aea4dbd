using System;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The caller's identity that the AccessToken and AToken headers carry (hex of a Unicode JSON text).
    /// </summary>
    public class AccessToken
    {
        public long UserID { get; set; }
        public string UserName { get; set; }
        public string Role { get; set; }
        public long CompanyID { get; set; }
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
        public string ServerGUID { get; set; }
        public long ResellerID { get; set; }
        public string ParentCompanyCode { get; set; }
        public bool IsParentCompanyLogin { get; set; }
        public DateTime Expiration { get; set; }
    }
}
