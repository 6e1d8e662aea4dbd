using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The rooms a caller can book: their branches and locations, the rooms, the times already booked per room, and
    /// (for one room) the room as QR text.
    /// </summary>
    public class AvailableRoom
    {
        public List<DataReturn> AllBranches { get; set; } = new List<DataReturn>();
        public List<AllAreaDataReturn> Allffarea { get; set; } = new List<AllAreaDataReturn>();
        public List<AreaDataReturn> BookedRoom { get; set; } = new List<AreaDataReturn>();
        public List<DataReturn> Location { get; set; } = new List<DataReturn>();
        public string QrDetails { get; set; }
    }

    public class DataReturn
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A room with its branch and location (0 when the room has no location).
    /// </summary>
    public class AllAreaDataReturn
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long BranchId { get; set; }
        public long LocationId { get; set; }
    }

    /// <summary>
    /// A room with its booked times.
    /// </summary>
    public class AreaDataReturn
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public List<CustomDateTime> BookedDateTime { get; set; } = new List<CustomDateTime>();
    }

    public class CustomDateTime
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// The configured spaces (rooms with an area space configuration) that can be booked, each with what its booking
    /// screen shows.
    /// </summary>
    public class ConfiguredSpaceBooking
    {
        public List<ConfiguredSpace> ConfiguredSpaces { get; set; } = new List<ConfiguredSpace>();
    }

    /// <summary>
    /// One configured space: the room, its configuration, amenities and images, the serials of its shelf labels, and
    /// its ongoing and upcoming bookings (by UTC start).
    /// </summary>
    public class ConfiguredSpace
    {
        public long AreaId { get; set; }
        public string AreaName { get; set; }
        public long BranchId { get; set; }
        public string BranchName { get; set; }
        public AreaSpaceConfigurations Configuration { get; set; }
        public List<string> Amenities { get; set; } = new List<string>();
        public AreaSpaceImages Images { get; set; }
        public string EslSerial { get; set; }
        public List<ReturnRoomBookingObj> OngoingBookings { get; set; } = new List<ReturnRoomBookingObj>();
        public List<ReturnRoomBookingObj> UpcomingBookings { get; set; } = new List<ReturnRoomBookingObj>();
    }
}
