/*
 * Holds one reviewer name keyed by a numeric Id, with nothing else attached.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class VerificationReviewers {
        public long Id { get; set; }
        public string ReviewerName { get; set; }
    }
}
