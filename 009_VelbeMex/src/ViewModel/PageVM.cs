namespace VelbeMex.ViewModel
{
    /// <summary>
    /// A page of the control panel as the API shows it.
    /// </summary>
    public class PageVM
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
    }
}
