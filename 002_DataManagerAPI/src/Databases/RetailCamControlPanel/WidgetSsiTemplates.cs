/*
 * Stores one company's named template content with WidgetType kept as text, unlike the integer
 * WidgetType in WidgetSaveVM; UpdateDateTime is nullable, so a row that was never updated can
 * leave it null.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class WidgetSsiTemplates {
        public long SsiTemplateId { get; set; }
        public long CompanyId { get; set; }
        public string SsiTemplateContent { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public Nullable<System.DateTime> UpdateDateTime { get; set; }
        public string WidgetType { get; set; }
        public string SsiTemplateName { get; set; }
    
        public virtual Companies Company { get; set; }
    }
}
