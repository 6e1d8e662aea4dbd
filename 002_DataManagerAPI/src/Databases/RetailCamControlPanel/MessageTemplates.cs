namespace DataManagerAPI.Databases.RetailCamControlPanel {
    /// <summary>
    /// A message text of a company with placeholders (&lt;Name&gt;) that MessageContentService fills from a rule.
    /// </summary>
    public partial class MessageTemplates {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
    }
}
