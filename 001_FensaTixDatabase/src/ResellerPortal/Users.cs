namespace FensaTix.Database.ResellerPortal
{
    /// <summary>
    /// A user of the reseller portal.
    /// </summary>
    public partial class Users
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
    }
}
