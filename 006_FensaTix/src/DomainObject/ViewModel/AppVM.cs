namespace DomainObject.ViewModel
{
    /// <summary>
    /// An app to deploy for a company: its type (a VelbeMex.Enums.AppType value) and its settings as JSON text.
    /// </summary>
    public class AppVM
    {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public int AppType { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The app's settings as JSON text; each app type reads its own fields from it.
        /// </summary>
        public string Params { get; set; }
    }
}
