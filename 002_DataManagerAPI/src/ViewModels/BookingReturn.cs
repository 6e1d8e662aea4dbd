using System;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// A booking as its maker sees it once made: the display number, title, local start and length in minutes.
    /// </summary>
    public class BookingReturn
    {
        public long BookingId { get; set; }
        public string BookingTitle { get; set; }
        public DateTime BookingDateTime { get; set; }
        public long Duration { get; set; }
    }
}
