/*
 * Link row naming an Esl custom field by EslCustomFieldId, keyed by Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class EslCustomFieldTemplateLinks {
        public long Id { get; set; }
        public long EslCustomFieldId { get; set; }
    }
}
