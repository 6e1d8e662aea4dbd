namespace FensaTix.DomainObject.ViewModel
{
    /// <summary>
    /// A company's directory (LDAP / Active Directory) settings: whether its users sign in through the directory,
    /// and the directory's host.
    /// </summary>
    public class CompanyVM
    {
        public long Id { get; set; }
        public bool IsUsingAD { get; set; }
        public string ADId { get; set; }
    }
}
