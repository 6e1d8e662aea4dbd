/*
 * Holds one named string value as a Key/Value pair.
 */
namespace Service.ViewModel
{
    public class DashboardParams
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
