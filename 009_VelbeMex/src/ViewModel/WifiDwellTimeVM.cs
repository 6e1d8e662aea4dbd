namespace VelbeMex.ViewModel
{
    /// <summary>
    /// The dwell times (seconds) between which a Wifi device counts as a visitor of a site.
    /// </summary>
    public class WifiDwellTimeVM
    {
        public int MinDwellThreshold { get; set; }
        public int MaxDwellThreshold { get; set; }
    }
}
