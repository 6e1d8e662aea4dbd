/*
 * A company's named widget, referring to a template by id, with an int type and its configuration
 * and parameters held as strings.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class WidgetInstances {
        public long Id { get; set; }
        public long TemplateId { get; set; }
        public long CompanyId { get; set; }
        public string Name { get; set; }
        public string Configuration { get; set; }
        public int WidgetType { get; set; }
        public string Parameters { get; set; }
    }
}
