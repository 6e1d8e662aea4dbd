namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// What a room's shelf label shows: its booking and the QR text.
    /// </summary>
    public class EslImagePayload
    {
        public RoomBookingDetails BookingDetails { get; set; }
        public string QrDetails { get; set; }
    }

    public class RoomBookingDetails
    {
        public string Status { get; set; }
        public string StartEndTime { get; set; }
        public string BookedBy { get; set; }
        public string AreaName { get; set; }
    }
}
