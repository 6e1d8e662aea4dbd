using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Services;
using DataManagerAPI.ViewModels;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Workspace bookings of the Odata gateway: a room booked, changed and read back with its attendees, and guests
    /// who can attend. A caller other than "superadmin" reaches only the rooms of its company's branches, and, as in the
    /// ESL booking flow, each booking gets its Airflow runs (sync, occupancy and availability checks).
    /// Attendees are the entries marked IsSelected: users (WorkspaceUserType 1) or guests (2, UserId is the guest's Id).
    /// </summary>
    public class WorkspaceService : IWorkspaceService
    {
        private readonly RetailCamControlPanelContext _retailCamControlPanelContext;
        private readonly LocationsService locationsService;
        private readonly LocationAreaLinksService locationAreaLinkService;
        private readonly EslAreaSpaceLinkService eslAreaSpaceLinksService;
        private readonly AirflowService airflowService;

        public WorkspaceService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            _retailCamControlPanelContext = retailCamControlPanelContext;
            locationsService = new LocationsService(retailCamControlPanelContext);
            locationAreaLinkService = new LocationAreaLinksService(retailCamControlPanelContext);
            eslAreaSpaceLinksService = new EslAreaSpaceLinkService(retailCamControlPanelContext);
            airflowService = new AirflowService(retailCamControlPanelContext);
        }

        /// <summary>
        /// Books the room for the caller (or, on behalf, for roomBookingObj.UserId) at the branch's local start time.
        /// An empty BookingReturn means nothing was booked: the room or location is out of reach or unknown, or the
        /// time overlaps a booking of the room that is not cancelled.
        /// </summary>
        public BookingReturn CreateWorkspace(AccessToken DecryptedAccessToken, RoomBookingObj roomBookingObj)
        {
            BookingReturn serviceResponse = new BookingReturn();
            try
            {
                if (DecryptedAccessToken.Role != Roles.superadmin.ToString()
                    && !(AccessibleAreaIds(DecryptedAccessToken).Contains(roomBookingObj.RoomId) && IsCompanyLocation(DecryptedAccessToken, roomBookingObj.Locations)))
                {
                    return serviceResponse;
                }

                Ffareas thisArea = _retailCamControlPanelContext.Ffareas.Where(s => s.Id == roomBookingObj.RoomId && s.IsDeleted == false).FirstOrDefault();
                Locations thisLocation = locationsService.GetLocation(s => s.Id == roomBookingObj.Locations);
                if (thisArea == null || thisLocation == null
                    || IsOverlapping(roomBookingObj.RoomId, roomBookingObj.StartDateTime, roomBookingObj.BookingDuration, Guid.Empty))
                {
                    return serviceResponse;
                }

                BookingSchedules bookingSchedules = new BookingSchedules
                {
                    Id = Guid.NewGuid(),
                    BookingId = Utility.GetAvailableNumber(5, (int)GetAvailableId.BookingScheduleId),
                    SiteId = thisArea.BranchId,
                    BookingTitle = roomBookingObj.BookingTitle,
                    BookingStartDateTime = roomBookingObj.StartDateTime,
                    BookingStartDateTimeUtc = ToUtc(roomBookingObj.StartDateTime, thisArea.BranchId),
                    BookingDuration = roomBookingObj.BookingDuration,
                    BookingTypeEnum = roomBookingObj.BookingType,
                    BookingStatus = (int)WorkspaceBookingStatus.Booked,
                    LocationId = roomBookingObj.Locations,
                    AreaId = roomBookingObj.RoomId,
                    UserId = roomBookingObj.IsBookingOnBehalf ? roomBookingObj.UserId : DecryptedAccessToken.UserID,
                };
                bookingSchedules.DagRunIds = Utility.GenerateRunDagId(AirflowService.SyncBookingDetails_DagId, bookingSchedules.Id.ToString());

                _retailCamControlPanelContext.BookingSchedules.Add(bookingSchedules);
                _retailCamControlPanelContext.SaveChanges();
                SaveAttendees(bookingSchedules.Id, roomBookingObj.Attendees);
                LinkLocationToArea(bookingSchedules.LocationId, bookingSchedules.AreaId);

                airflowService.CreateWorkspaceAirflowDagTask(GetRoomBookingDetails(DecryptedAccessToken, new BookingScheduleVM { BookingScheduleId = bookingSchedules.Id.ToString() }));

                serviceResponse = new BookingReturn
                {
                    BookingId = bookingSchedules.BookingId,
                    BookingTitle = bookingSchedules.BookingTitle,
                    BookingDateTime = bookingSchedules.BookingStartDateTime,
                    Duration = bookingSchedules.BookingDuration
                };
            }
            catch (Exception ex)
            {
                serviceResponse = new BookingReturn();
                Utility.WriteLogs($"Error Message:{ex.Message}", @"ErrorLogs\", $"CreateWorkspace-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
            }
            return serviceResponse;
        }

        /// <summary>
        /// Applies the changes, by ConfigName, to the booking: BookingTitle, BookingStartDateTime (the branch's local
        /// time, invariant format), BookingDuration (minutes), BookingTypeEnum, BookingStatus (WorkspaceBookingStatus),
        /// LocationId, AreaId, UserId, and Attendees (a JSON list of WorkspaceAttendeeVM that replaces the attendees);
        /// other names are ignored. Its Airflow runs are then set anew (none for a cancelled booking). Data holds the
        /// booking as GetRoomBookingDetails gives it; Status 404 for an unknown booking, 403 for a room or location out of
        /// the caller's reach, 409 for a time that overlaps another booking of the room.
        /// </summary>
        public ApiResponse UpdateWorkspace(AccessToken DecryptedAccessToken, BookingScheduleObj bookingScheduleObj)
        {
            ApiResponse result = new ApiResponse();
            try
            {
                BookingSchedules booking = _retailCamControlPanelContext.BookingSchedules.Where(w => w.Id == bookingScheduleObj.BookingId).FirstOrDefault();
                if (booking == null)
                {
                    result.Status = 404;
                    result.Error = "Booking not found. \n";
                    return result;
                }
                bool isSuperadmin = DecryptedAccessToken.Role == Roles.superadmin.ToString();
                if (!isSuperadmin && !AccessibleAreaIds(DecryptedAccessToken).Contains(booking.AreaId))
                {
                    result.Status = 403;
                    result.Error = "Access to the requested booking is not permitted. \n";
                    return result;
                }

                List<WorkspaceAttendeeVM> attendees = null;
                foreach (ConfigurationChange change in bookingScheduleObj.configurationChanges ?? new List<ConfigurationChange>())
                {
                    if (!ApplyBookingChange(booking, change) && change.ConfigName == "Attendees")
                    {
                        attendees = change.SelectedValue.Deserialize<List<WorkspaceAttendeeVM>>();
                    }
                }

                Ffareas area = _retailCamControlPanelContext.Ffareas.Where(s => s.Id == booking.AreaId && s.IsDeleted == false).FirstOrDefault();
                if (area == null || (!isSuperadmin && !(AccessibleAreaIds(DecryptedAccessToken).Contains(booking.AreaId) && IsCompanyLocation(DecryptedAccessToken, booking.LocationId))))
                {
                    _retailCamControlPanelContext.Entry(booking).Reload();
                    result.Status = 403;
                    result.Error = "Access to the requested room or location is not permitted. \n";
                    return result;
                }
                if (booking.BookingStatus != (int)WorkspaceBookingStatus.Cancel
                    && IsOverlapping(booking.AreaId, booking.BookingStartDateTime, booking.BookingDuration, booking.Id))
                {
                    _retailCamControlPanelContext.Entry(booking).Reload();
                    result.Status = 409;
                    result.Error = "The room is already booked at that time. \n";
                    return result;
                }

                booking.SiteId = area.BranchId;
                booking.BookingStartDateTimeUtc = ToUtc(booking.BookingStartDateTime, area.BranchId);
                _retailCamControlPanelContext.SaveChanges();
                SaveAttendees(booking.Id, attendees);
                LinkLocationToArea(booking.LocationId, booking.AreaId);

                ReturnRoomBookingObj details = GetRoomBookingDetails(DecryptedAccessToken, new BookingScheduleVM { BookingScheduleId = booking.Id.ToString() });
                airflowService.DeleteWorkspaceAirflowDagTask(booking.Id);
                if (booking.BookingStatus != (int)WorkspaceBookingStatus.Cancel)
                {
                    airflowService.CreateWorkspaceAirflowDagTask(details);
                }
                result.Data = details;
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.GetExceptionDetails();
            }
            return result;
        }

        /// <summary>
        /// The booking with its room's ESL tags and its attendees. Returns an empty object, not null, when the id is
        /// missing, not a Guid, or the booking is out of the caller's reach, so callers should check BookingId.
        /// RoomBookingStatus comes from the caller's IsOccupied flag ("IN USE" or "BOOKED").
        /// </summary>
        public ReturnRoomBookingObj GetRoomBookingDetails(AccessToken DecryptedAccessToken, BookingScheduleVM bookingScheduleObj)
        {
            ReturnRoomBookingObj returnRoomBookingObj = new ReturnRoomBookingObj();
            if (!Guid.TryParse(bookingScheduleObj.BookingScheduleId, out Guid bookingId))
            {
                return returnRoomBookingObj;
            }

            BookingSchedules thisBookingSchedule = _retailCamControlPanelContext.BookingSchedules.Where(s => s.Id == bookingId).FirstOrDefault();
            if (thisBookingSchedule == null
                || (DecryptedAccessToken.Role != Roles.superadmin.ToString() && !AccessibleAreaIds(DecryptedAccessToken).Contains(thisBookingSchedule.AreaId)))
            {
                return returnRoomBookingObj;
            }

            List<Guid> eslIds = eslAreaSpaceLinksService.GetEslAreaSpaceLinks(s => s.AreaId == thisBookingSchedule.AreaId).Select(s => s.EslId).ToList();
            List<EslTags> eslTags = _retailCamControlPanelContext.EslTags.Where(s => eslIds.Contains(s.Id)).ToList();
            List<string> eslTagSerial = eslTags.Select(s => s.Serial).ToList();
            // FfcSerial holds the counter serials of the area's ESL tags, as in the ESL booking flow.
            List<string> eslCounterSerial = eslTags.Select(s => s.CounterSerial).Distinct().ToList();

            returnRoomBookingObj.BookingId = thisBookingSchedule.Id;
            returnRoomBookingObj.BookedByPersonName = _retailCamControlPanelContext.Users.Where(s => s.Id == thisBookingSchedule.UserId).Select(s => s.Name).FirstOrDefault();
            returnRoomBookingObj.ScheduleStartDateTimeUTC = thisBookingSchedule.BookingStartDateTimeUtc;
            returnRoomBookingObj.ScheduleEndDateTimeUTC = thisBookingSchedule.BookingStartDateTimeUtc.AddMinutes(thisBookingSchedule.BookingDuration);
            returnRoomBookingObj.ScheduledStartDateTimeLocal = thisBookingSchedule.BookingStartDateTime;
            returnRoomBookingObj.ScheduledEndDateTimeLocal = thisBookingSchedule.BookingStartDateTime.AddMinutes(thisBookingSchedule.BookingDuration);
            returnRoomBookingObj.ScheduleStartEndTimeLocal = returnRoomBookingObj.ScheduledStartDateTimeLocal.ToString("hh:mm tt", CultureInfo.InvariantCulture) + " - " + returnRoomBookingObj.ScheduledEndDateTimeLocal.ToString("hh:mm tt", CultureInfo.InvariantCulture);
            returnRoomBookingObj.RoomBookingStatus = bookingScheduleObj.IsOccupied ? "IN USE" : "BOOKED";
            returnRoomBookingObj.EslSerial = eslTagSerial.Count() > 0 ? string.Join(",", eslTagSerial) : null;
            returnRoomBookingObj.FfcSerial = eslCounterSerial.Count() > 0 ? string.Join(",", eslCounterSerial) : null;
            returnRoomBookingObj.RoomId = thisBookingSchedule.AreaId;
            returnRoomBookingObj.BookingDisplayId = thisBookingSchedule.BookingId;
            returnRoomBookingObj.IsPushedToEsl = thisBookingSchedule.IsPushedToEsl;
            returnRoomBookingObj.Attendees = GetAttendees(thisBookingSchedule.Id);
            return returnRoomBookingObj;
        }

        /// <summary>
        /// Adds a guest of the caller's company on the caller's server. Not successful (with the reason in Message) when
        /// the name or email is empty, or the company already has a guest with that email.
        /// </summary>
        public ResponseVM CreateWorkspaceGuest(AccessToken DecryptedAccessToken, WorkspaceGuests workspaceGuest)
        {
            ResponseVM result = new ResponseVM();
            if (workspaceGuest == null || workspaceGuest.Name.IsNullOrEmpty() || workspaceGuest.Email.IsNullOrEmpty())
            {
                result.Message = "A guest needs a name and an email.";
                return result;
            }
            if (_retailCamControlPanelContext.WorkspaceGuests.Any(w => w.CompanyId == DecryptedAccessToken.CompanyID && w.Email == workspaceGuest.Email && w.IsDeleted == false))
            {
                result.Message = "A guest with this email already exists.";
                return result;
            }

            WorkspaceGuests guest = new WorkspaceGuests
            {
                Name = workspaceGuest.Name,
                Email = workspaceGuest.Email,
                ServerGuid = Guid.Parse(DecryptedAccessToken.ServerGUID),
                CompanyId = DecryptedAccessToken.CompanyID,
                CreatedBy = DecryptedAccessToken.UserID,
                CreatedDateTime = DateTime.UtcNow,
            };
            _retailCamControlPanelContext.WorkspaceGuests.Add(guest);
            _retailCamControlPanelContext.SaveChanges();

            result.IsSuccessful = true;
            result.Message = "Guest created.";
            result.Data = guest;
            return result;
        }

        /// <summary>
        /// The booking's attendees (OnlySelectedAttendee), or every user and guest of the caller's company, each marked
        /// IsSelected (and IsHost) as it attends the booking.
        /// </summary>
        public List<WorkspaceAttendeeVM> GetWorkspaceAttendeeListByBookingId(AccessToken DecryptedAccessToken, Guid BookingId = new Guid(), bool OnlySelectedAttendee = true)
        {
            List<WorkspaceAttendeeVM> attendees = GetAttendees(BookingId);
            if (OnlySelectedAttendee)
            {
                return attendees;
            }
            List<WorkspaceAttendeeVM> everyone = _retailCamControlPanelContext.Users
                .Where(w => w.IsDeleted == false && w.CompanyCode == DecryptedAccessToken.CompanyCode)
                .Select(s => new WorkspaceAttendeeVM { UserId = s.Id, WorkspaceUserType = (int)WorkspaceUserType.RCCP_User, Name = s.Name, Email = s.Email })
                .ToList();
            everyone.AddRange(_retailCamControlPanelContext.WorkspaceGuests
                .Where(w => w.IsDeleted == false && w.CompanyId == DecryptedAccessToken.CompanyID)
                .Select(s => new WorkspaceAttendeeVM { UserId = s.Id, WorkspaceUserType = (int)WorkspaceUserType.Guest, Name = s.Name, Email = s.Email })
                .ToList());
            everyone.ForEach(person =>
            {
                WorkspaceAttendeeVM attendee = attendees.FirstOrDefault(a => a.UserId == person.UserId && a.WorkspaceUserType == person.WorkspaceUserType);
                person.IsSelected = attendee != null;
                person.IsHost = attendee != null && attendee.IsHost;
            });
            return everyone;
        }

        /// <summary>
        /// The bookings of the room, as GetRoomBookingDetails gives them; none for a room out of the caller's reach.
        /// </summary>
        public List<ReturnRoomBookingObj> GetRoomBookingDetailByAreaId(AccessToken DecryptedAccessToken, long areaId)
        {
            return _retailCamControlPanelContext.BookingSchedules.Where(w => w.AreaId == areaId).OrderBy(o => o.BookingStartDateTime).ToList()
                .Select(s => ConvertBookingScheduleToReturnRoomBookingObj(DecryptedAccessToken, s))
                .Where(w => w.BookingId != Guid.Empty)
                .ToList();
        }

        public List<WorkspaceAttendees> GetWorkspaceAttendeeByBookingId(Guid BookingId)
        {
            return _retailCamControlPanelContext.WorkspaceAttendees.Where(w => w.BookingId == BookingId && w.IsDeleted == false).ToList();
        }

        /// <summary>
        /// Makes the selected entries of the list the booking's attendees (see SaveAttendees); false for an unknown booking.
        /// </summary>
        public bool CreateOrUpdateWorkspaceAttendee(Guid BookingId, List<WorkspaceAttendeeVM> workspaceAttendeesList)
        {
            if (!_retailCamControlPanelContext.BookingSchedules.Any(w => w.Id == BookingId))
            {
                return false;
            }
            SaveAttendees(BookingId, workspaceAttendeesList ?? new List<WorkspaceAttendeeVM>());
            return true;
        }

        /// <summary>
        /// The rooms the caller can book, as the ESL booking flow gives them; for one room (getSpecificRoomId), only that
        /// room, its branch, location and booked times, and the room as QR text.
        /// </summary>
        public AvailableRoom GetRoom(AccessToken DecryptedAccessToken, long getSpecificRoomId = 0)
        {
            AvailableRoom availableRoom = new ESLImageConfigurationService(_retailCamControlPanelContext).GetRoom(DecryptedAccessToken);
            if (getSpecificRoomId != 0)
            {
                AllAreaDataReturn room = availableRoom.Allffarea.FirstOrDefault(w => w.Id == getSpecificRoomId);
                availableRoom.Allffarea = availableRoom.Allffarea.Where(w => w.Id == getSpecificRoomId).ToList();
                availableRoom.AllBranches = availableRoom.AllBranches.Where(w => room != null && w.Id == room.BranchId).ToList();
                availableRoom.Location = availableRoom.Location.Where(w => room != null && w.Id == room.LocationId).ToList();
                availableRoom.BookedRoom = availableRoom.BookedRoom.Where(w => w.Id == getSpecificRoomId).ToList();
                availableRoom.QrDetails = room == null ? null : room.Serialize();
            }
            return availableRoom;
        }

        /// <summary>
        /// The configured spaces with their ongoing and upcoming bookings, as the ESL booking flow gives them.
        /// </summary>
        public ConfiguredSpaceBooking GetConfiguredSpaceBookingList(AccessToken DecryptedAccessToken, long AreaId = 0)
        {
            return new ESLImageConfigurationService(_retailCamControlPanelContext).GetConfiguredSpaceBookingList(DecryptedAccessToken, AreaId);
        }

        public ReturnRoomBookingObj ConvertBookingScheduleToReturnRoomBookingObj(AccessToken DecryptedAccessToken, BookingSchedules bookingSchedules)
        {
            return GetRoomBookingDetails(DecryptedAccessToken, new BookingScheduleVM { BookingScheduleId = bookingSchedules.Id.ToString() });
        }

        /// <summary>
        /// The areas of the branches of the caller's company.
        /// </summary>
        private List<long> AccessibleAreaIds(AccessToken DecryptedAccessToken)
        {
            List<long> accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == DecryptedAccessToken.CompanyID).Select(s => s.Id).ToList();
            return _retailCamControlPanelContext.Ffareas.Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s => s.Id).ToList();
        }

        private bool IsCompanyLocation(AccessToken DecryptedAccessToken, long locationId)
        {
            return locationsService.GetLocations(s => s.CompanyId == DecryptedAccessToken.CompanyID && s.Id == locationId).Any();
        }

        /// <summary>
        /// Whether [start, start + duration minutes) meets a booking of the area that is not cancelled, other than the
        /// one excluded; bookings that only touch do not overlap.
        /// </summary>
        private bool IsOverlapping(long areaId, DateTime start, long duration, Guid excludedBookingId)
        {
            DateTime end = start.AddMinutes(duration);
            return _retailCamControlPanelContext.BookingSchedules
                .Where(w => w.AreaId == areaId && w.Id != excludedBookingId && w.BookingStatus != (int)WorkspaceBookingStatus.Cancel)
                .AsEnumerable()
                .Any(w => w.BookingStartDateTime < end && start < w.BookingStartDateTime.AddMinutes(w.BookingDuration));
        }

        /// <summary>
        /// The branch's local time as UTC (a branch without a time zone keeps UTC).
        /// </summary>
        private DateTime ToUtc(DateTime localDateTime, long branchId)
        {
            string timezone = _retailCamControlPanelContext.Ffbranches.Where(s => s.Id == branchId).Select(s => s.Timezone).FirstOrDefault();
            return Utility.ConvertDateTimeToDifferentTimeZone(localDateTime, timezone.IsNullOrEmpty() ? "UTC" : timezone, "UTC");
        }

        private void LinkLocationToArea(long locationId, long areaId)
        {
            if (locationAreaLinkService.GetLocationAreaLink(s => s.AreaId == areaId && s.LocationId == locationId) == null)
            {
                locationAreaLinkService.CreateLocationAreaLinks(new LocationAreaLinks { AreaId = areaId, LocationId = locationId });
            }
        }

        /// <summary>
        /// Makes the selected entries the booking's attendees: new ones are added, the host flag of kept ones follows
        /// the list, and attendees missing from it are marked deleted. A null list leaves the attendees as they are.
        /// </summary>
        private void SaveAttendees(Guid bookingId, List<WorkspaceAttendeeVM> attendees)
        {
            if (attendees == null)
            {
                return;
            }
            List<WorkspaceAttendeeVM> selected = attendees.Where(w => w.IsSelected).ToList();
            List<WorkspaceAttendees> existing = _retailCamControlPanelContext.WorkspaceAttendees.Where(w => w.BookingId == bookingId && w.IsDeleted == false).ToList();

            existing.Where(e => !selected.Any(a => a.UserId == e.UserId && a.WorkspaceUserType == e.WorkspaceUserType)).ToList().ForEach(e =>
            {
                e.IsDeleted = true;
                e.DeletedDateTime = DateTime.UtcNow;
            });
            selected.ForEach(a =>
            {
                WorkspaceAttendees kept = existing.FirstOrDefault(e => e.UserId == a.UserId && e.WorkspaceUserType == a.WorkspaceUserType);
                if (kept != null)
                {
                    kept.IsHost = a.IsHost;
                    return;
                }
                _retailCamControlPanelContext.WorkspaceAttendees.Add(new WorkspaceAttendees
                {
                    Id = Guid.NewGuid(),
                    BookingId = bookingId,
                    UserId = a.UserId,
                    WorkspaceUserType = a.WorkspaceUserType,
                    IsHost = a.IsHost,
                });
            });
            _retailCamControlPanelContext.SaveChanges();
        }

        /// <summary>
        /// The booking's attendees with the name and email of the user or guest each stands for.
        /// </summary>
        private List<WorkspaceAttendeeVM> GetAttendees(Guid bookingId)
        {
            List<WorkspaceAttendees> attendees = _retailCamControlPanelContext.WorkspaceAttendees.Where(w => w.BookingId == bookingId && w.IsDeleted == false).ToList();
            List<long> userIds = attendees.Where(w => w.WorkspaceUserType == (int)WorkspaceUserType.RCCP_User).Select(s => s.UserId).ToList();
            List<long> guestIds = attendees.Where(w => w.WorkspaceUserType == (int)WorkspaceUserType.Guest).Select(s => s.UserId).ToList();
            var users = _retailCamControlPanelContext.Users.Where(w => userIds.Contains(w.Id)).Select(s => new { s.Id, s.Name, s.Email }).ToList();
            var guests = _retailCamControlPanelContext.WorkspaceGuests.Where(w => guestIds.Contains(w.Id)).Select(s => new { s.Id, s.Name, s.Email }).ToList();

            return attendees.Select(a =>
            {
                var person = a.WorkspaceUserType == (int)WorkspaceUserType.Guest ? guests.FirstOrDefault(g => g.Id == a.UserId) : users.FirstOrDefault(u => u.Id == a.UserId);
                return new WorkspaceAttendeeVM
                {
                    UserId = a.UserId,
                    WorkspaceUserType = a.WorkspaceUserType,
                    Name = person?.Name,
                    Email = person?.Email,
                    IsHost = a.IsHost,
                    IsSelected = true
                };
            }).ToList();
        }

        /// <summary>
        /// Sets the booking's field that the change names (its ConfigName) to the change's value; false when the change
        /// names no such field.
        /// </summary>
        internal static bool ApplyBookingChange(BookingSchedules booking, ConfigurationChange change)
        {
            string value = change.SelectedValue;
            switch (change.ConfigName)
            {
                case "BookingTitle":
                    booking.BookingTitle = value;
                    return true;
                case "BookingStartDateTime":
                    booking.BookingStartDateTime = DateTime.Parse(value, CultureInfo.InvariantCulture);
                    return true;
                case "BookingDuration":
                    booking.BookingDuration = long.Parse(value);
                    return true;
                case "BookingTypeEnum":
                    booking.BookingTypeEnum = int.Parse(value);
                    return true;
                case "BookingStatus":
                    booking.BookingStatus = int.Parse(value);
                    return true;
                case "LocationId":
                    booking.LocationId = long.Parse(value);
                    return true;
                case "AreaId":
                    booking.AreaId = long.Parse(value);
                    return true;
                case "UserId":
                    booking.UserId = long.Parse(value);
                    return true;
                default:
                    return false;
            }
        }
    }
}
