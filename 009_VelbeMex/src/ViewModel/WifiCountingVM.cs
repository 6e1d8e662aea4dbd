namespace VelbeMex.ViewModel
{
    /// <summary>
    /// Turns a company's Wifi counting on or off.
    /// </summary>
    public class WifiCountingVM
    {
        public long CompanyId { get; set; }
        public bool IsWifiCountingEnabled { get; set; }
    }
}
