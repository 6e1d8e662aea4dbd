namespace VelbeMex.ViewModel
{
    /// <summary>
    /// Grid settings sent from the client.
    /// </summary>
    public class DatagridVM
    {
        /// <summary>
        /// Offset in minutes, not hours.
        /// </summary>
        public int LocalTimeZone { get; set; } = 0; //Offset in minutes, not hour, Negitive number
    }
}
