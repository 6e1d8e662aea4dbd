namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// A dashboard of a company: a template (IsTemplate) or an instance, which names the template it was made from.
    /// </summary>
    public partial class Dashboards {
        public long Id { get; set; }
        public bool IsTemplate { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long TemplateId { get; set; }
        public long FolderId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public string Parameters { get; set; }
        public string DashboardGuid { get; set; }
        public bool IsPublish { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
        public Nullable<DateTime> UpdatedUtcDateTime { get; set; }
    }
}
