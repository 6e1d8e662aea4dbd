/*
 * Request and result shapes for room bookings: booking and validation requests, validation details
 * about operating hours and overlaps, occupancy flags, a TriggerDag payload for one booking, and a
 * booking summary with UTC and local times. The classes hold values only, and BookingSchedulesVM
 * adds an attendee list to the stored BookingSchedules row.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    public class RoomObj
    {
        public long areaId { get; set; }
        public DateTime checkDateTime { get; set; }
    }

    /// <summary>
    /// BookingType is 2 and IsBookingOnBehalf false unless set, and Attendees is null until
    /// assigned.
    /// </summary>
    public class RoomBookingObj
    {
        public long RoomId { get; set; }
        public int BookingType { get; set; } = 2;
        public long BranchId { get; set; }
        public DateTime StartDateTime { get; set; }
        public long BookingDuration { get; set; }
        public string BookingTitle { get; set; } 
        public long Locations { get; set; }
        public bool IsBookingOnBehalf { get; set; } 
        public long UserId { get; set; }
        public List<WorkspaceAttendeeVM> Attendees { get; set; }
    }

    /// <summary>
    /// IsHost and IsSelected start false, so an attendee is neither host nor selected until a
    /// caller sets them.
    /// </summary>
    public class WorkspaceAttendeeVM
    {
        public long UserId { get; set; }
        public int WorkspaceUserType { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public bool IsHost { get; set; } = false;
        public bool IsSelected { get; set; } = false;
    }

    /// <summary>
    /// Inherits every BookingSchedules member and adds only the attendee list, so it can stand
    /// wherever a BookingSchedules is expected.
    /// </summary>
    public class BookingSchedulesVM : BookingSchedules
    {
        public List<WorkspaceAttendeeVM> Attendees { get; set; }
    }

    /// <summary>
    /// Holds the room, branch, start, duration and location fields of RoomBookingObj without its
    /// title, attendees or user, so only the slot itself is described.
    /// </summary>
    public class RoomBookingValidationObj
    {
        public long RoomId { get; set; }
        public long BranchId { get; set; }
        public DateTime StartDateTime { get; set; }
        public long BookingDuration { get; set; }
        public long Locations { get; set; }
    }

    /// <summary>
    /// Left unset, it reports not out of hours and not closed, with empty strings, MaxDuration 0
    /// and a null OperatingHoursList. Times such as DateTimeNow are held as strings.
    /// </summary>
    public class RoomBookingValidationDetails
    {
        public bool OutOfOperatingHours { get; set; } = false;
        public string OperatingHours { get; set; } = "";
        public string OverlapBookingTime { get; set; } = "";
        public int MaxDuration { get; set; } = 0;
        public List<PulsarOperatingHour> OperatingHoursList { get; set; }
        public string NextOperatingHours { get; set; } = "";
        public string DateTimeNow { get; set; } = "";
        public bool IsClosed { get; set; } = false;
    }

    public class BookingScheduleVM
    {
        public string BookingScheduleId { get; set; }
        public bool IsOccupied { get; set; }
    }

    /// <summary>
    /// Member names are lower snake case, so a serializer that keeps names as written emits the
    /// keys dag_run_id, execution_date and conf.
    /// </summary>
    public class TriggerDagPayload
    {
        public string dag_run_id { get; set; }
        public string execution_date { get; set; }
        public TriggerDagConfigPayload conf { get; set; }
    }

    public class TriggerDagConfigPayload
    {
        public string BookingScheduleId { get; set; }
        public long AreaId { get; set; }
        public string EslSerial { get; set; }
        public string FfcSerial { get; set; }
    }

    /// <summary>
    /// Carries both UTC and local start and end times plus a ScheduleStartEndTimeLocal string. None
    /// is derived from another here, so a producer must fill each.
    /// </summary>
    public class ReturnRoomBookingObj
    {
        public Guid BookingId { get; set; }
        public string RoomBookingStatus { get; set; }
        public DateTime ScheduleStartDateTimeUTC { get; set; }
        public DateTime ScheduleEndDateTimeUTC { get; set; }
        public DateTime ScheduledStartDateTimeLocal { get; set; }
        public DateTime ScheduledEndDateTimeLocal { get; set; }
        public string ScheduleStartEndTimeLocal { get; set; }
        public string BookedByPersonName { get; set; }
        public string FfcSerial { get; set; }
        public string EslSerial { get; set; }
        public long RoomId { get; set; }
        public long BookingDisplayId { get; set; }
        public bool IsPushedToEsl { get; set; }
        public List<WorkspaceAttendeeVM> Attendees { get; set; }
    }

    public class BookRoomConfigModuleVM
    {
        public string Subject { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string AreaName { get; set; }
        public string AreaUniqueId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
