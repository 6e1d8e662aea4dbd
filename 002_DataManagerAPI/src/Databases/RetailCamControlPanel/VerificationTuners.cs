/*
 * Holds one tuner name keyed by a numeric Id, with nothing else attached.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class VerificationTuners {
        public long Id { get; set; }
        public string TunerName { get; set; }
    }
}
