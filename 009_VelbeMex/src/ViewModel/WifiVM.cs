using VelbeMex.Enums;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// A company's Wifi detection (api/v3/Company/{CompanyId}/Settings/Wifi).
    /// </summary>
    public class WifiVM
    {
        public long CompanyId { get; set; }
        public Wifi Wifi { get; set; }
    }
}
