namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// A page of the control panel that a company or user can be granted.
    /// </summary>
    public class Page
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
    }
}
