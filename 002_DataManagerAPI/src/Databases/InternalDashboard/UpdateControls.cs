/*
 * Mutable record of a Control and Value string pair keyed by a long Id.
 */
namespace DataManagerAPI.Databases.InternalDashboard
{
    public partial class UpdateControls
    {
        public long Id { get; set; }
        public string Control { get; set; }
        public string Value { get; set; }
    }
}
