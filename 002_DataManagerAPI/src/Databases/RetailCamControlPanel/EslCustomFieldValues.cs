/*
 * A value row for an Esl custom field, found by its EslCustomFieldId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class EslCustomFieldValues {
        public long Id { get; set; }
        public long EslCustomFieldId { get; set; }
    }
}
