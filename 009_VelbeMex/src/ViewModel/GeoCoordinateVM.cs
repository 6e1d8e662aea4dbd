namespace VelbeMex.ViewModel
{
    /// <summary>
    /// Where a site stands.
    /// </summary>
    public class GeoCoordinateVM
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
