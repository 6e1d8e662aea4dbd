using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Itenso.TimePeriod;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// The members of the interface that no other part holds: linking shelf labels to area spaces, changing a booking,
    /// and the configured spaces with their ongoing and upcoming bookings. As in the other parts, a caller other than
    /// "superadmin" reaches only the areas of its company's branches that its user may access.
    /// </summary>
    public partial class ESLImageConfigurationService : IESLImageConfigurationService
    {
        /// <summary>
        /// Links each shelf label (EslId) to the area space (AreaId); a label already linked moves to the new area, as a
        /// label shows one room. Nothing is written unless every label is known and every area is in the caller's reach:
        /// 403 for an area out of reach, 400 for an unknown label.
        /// </summary>
        public ApiResponse SaveEslAreaSpaceLink(List<EslAreaSpaceLinks> linkageObj, AccessToken DecryptedAccessToken)
        {
            ApiResponse result = new ApiResponse();
            try
            {
                bool isSuperadmin = DecryptedAccessToken.Role == "superadmin";
                List<long> accessibleBranchIdList = AccessibleBranchIdList(DecryptedAccessToken);
                List<long> accessibleAreaIdList = _retailCamControlPanelContext.Ffareas.Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s => s.Id).ToList();
                List<Guid> eslIds = linkageObj.Select(s => s.EslId).ToList();
                List<Guid> knownEslIds = _retailCamControlPanelContext.EslTags
                    .Where(w => eslIds.Contains(w.Id) && (isSuperadmin || w.BranchId == null || accessibleBranchIdList.Contains(w.BranchId.Value)))
                    .Select(s => s.Id).ToList();

                foreach (EslAreaSpaceLinks link in linkageObj)
                {
                    if (!isSuperadmin && !accessibleAreaIdList.Contains(link.AreaId))
                    {
                        result.Status = 403;
                        result.Error = "Access to the requested area is not permitted. \n";
                        return result;
                    }
                    if (!knownEslIds.Contains(link.EslId))
                    {
                        result.Status = 400;
                        result.Error = "No ESL tag has the Id " + link.EslId + ". \n";
                        return result;
                    }
                }

                foreach (EslAreaSpaceLinks link in linkageObj)
                {
                    EslAreaSpaceLinks existing = eslAreaSpaceLinksService.GetEslAreaSpaceLink(s => s.EslId == link.EslId);
                    if (existing != null)
                    {
                        existing.AreaId = link.AreaId;
                        eslAreaSpaceLinksService.UpdateEslAreaSpaceLinks(existing);
                    }
                    else
                    {
                        eslAreaSpaceLinksService.CreateEslAreaSpaceLinks(new EslAreaSpaceLinks { Id = Guid.NewGuid(), AreaId = link.AreaId, EslId = link.EslId });
                    }
                }
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.GetExceptionDetails();
            }
            return result;
        }

        /// <summary>
        /// Applies the changes, by ConfigName, to the booking BookingId (IsUpdate) or to a new booking of the caller:
        /// BookingTitle, BookingStartDateTime (the branch's local time, invariant format), BookingDuration (minutes),
        /// BookingTypeEnum, BookingStatus (WorkspaceBookingStatus), LocationId, AreaId, UserId, IsPushedToEsl ("True");
        /// other names are ignored. Only with IsOwnServerNotMeta is it written; its Airflow runs are then deleted and
        /// made anew (none for a cancelled booking). Data holds the booking as GetRoomBookingDetails gives it. Status 404
        /// for an unknown booking, 403 for an area out of reach, 400 for an unknown area, 409 for a time that overlaps
        /// another booking of the room that is not cancelled.
        /// </summary>
        public ApiResponse SaveBookingSchedule(BookingScheduleObj bookingScheduleObj, AccessToken DecryptedAccessToken)
        {
            ApiResponse result = new ApiResponse();
            try
            {
                bool isSuperadmin = DecryptedAccessToken.Role == "superadmin";
                List<long> accessibleBranchIdList = AccessibleBranchIdList(DecryptedAccessToken);
                List<long> accessibleAreaIdList = _retailCamControlPanelContext.Ffareas.Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s => s.Id).ToList();

                BookingSchedules booking;
                if (bookingScheduleObj.IsUpdate)
                {
                    booking = bookingSchedulesService.GetBookingSchedulesById(bookingScheduleObj.BookingId);
                    if (booking == null)
                    {
                        result.Status = 404;
                        result.Error = "Booking not found. \n";
                        return result;
                    }
                    if (!isSuperadmin && !accessibleAreaIdList.Contains(booking.AreaId))
                    {
                        result.Status = 403;
                        result.Error = "Access to the requested booking is not permitted. \n";
                        return result;
                    }
                }
                else
                {
                    booking = new BookingSchedules
                    {
                        Id = Guid.NewGuid(),
                        BookingId = Utility.GetAvailableNumber(5, (int)GetAvailableId.BookingScheduleId),
                        UserId = DecryptedAccessToken.UserID,
                        BookingStatus = (int)WorkspaceBookingStatus.Booked
                    };
                }

                foreach (ConfigurationChange change in bookingScheduleObj.configurationChanges ?? new List<ConfigurationChange>())
                {
                    if (!WorkspaceService.ApplyBookingChange(booking, change) && change.ConfigName == "IsPushedToEsl")
                    {
                        booking.IsPushedToEsl = change.SelectedValue == "True";
                    }
                }

                Ffareas area = _retailCamControlPanelContext.Ffareas.Where(s => s.Id == booking.AreaId && s.IsDeleted == false).FirstOrDefault();
                if (!isSuperadmin && !accessibleAreaIdList.Contains(booking.AreaId))
                {
                    result.Status = 403;
                    result.Error = "Access to the requested area is not permitted. \n";
                    return result;
                }
                if (area == null)
                {
                    result.Status = 400;
                    result.Error = "The booking's area does not exist. \n";
                    return result;
                }
                if (booking.BookingStatus != (int)WorkspaceBookingStatus.Cancel)
                {
                    TimeRange wanted = new TimeRange(booking.BookingStartDateTime, booking.BookingStartDateTime.AddMinutes(booking.BookingDuration), false);
                    bool isOverlap = bookingSchedulesService
                        .GetBookingSchedules(s => s.AreaId == booking.AreaId && s.Id != booking.Id && s.BookingStatus != (int)WorkspaceBookingStatus.Cancel)
                        .ToList()
                        .Any(s => new TimeRange(s.BookingStartDateTime, s.BookingStartDateTime.AddMinutes(s.BookingDuration), false).OverlapsWith(wanted));
                    if (isOverlap)
                    {
                        result.Status = 409;
                        result.Error = "The room is already booked at that time. \n";
                        return result;
                    }
                }

                string timezone = _retailCamControlPanelContext.Ffbranches.Where(s => s.Id == area.BranchId).Select(s => s.Timezone).FirstOrDefault();
                booking.SiteId = area.BranchId;
                booking.BookingStartDateTimeUtc = Utility.ConvertDateTimeToDifferentTimeZone(booking.BookingStartDateTime, timezone.IsNullOrEmpty() ? "UTC" : timezone, "UTC");

                if (bookingScheduleObj.IsOwnServerNotMeta)
                {
                    AirflowService airflowService = new AirflowService(_retailCamControlPanelContext);
                    if (bookingScheduleObj.IsUpdate)
                    {
                        bookingSchedulesService.UpdateBookingSchedules(booking);
                    }
                    else
                    {
                        booking.DagRunIds = Utility.GenerateRunDagId(AirflowService.SyncBookingDetails_DagId, booking.Id.ToString());
                        bookingSchedulesService.CreateBookingSchedules(booking);
                    }

                    airflowService.DeleteWorkspaceAirflowDagTask(booking.Id);
                    if (booking.BookingStatus != (int)WorkspaceBookingStatus.Cancel)
                    {
                        airflowService.CreateWorkspaceAirflowDagTask(GetRoomBookingDetails(new BookingScheduleVM { BookingScheduleId = booking.Id.ToString() }, DecryptedAccessToken));
                    }
                }
                result.Data = GetRoomBookingDetails(new BookingScheduleVM { BookingScheduleId = booking.Id.ToString() }, DecryptedAccessToken);
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.GetExceptionDetails();
            }
            return result;
        }

        /// <summary>
        /// The configured spaces in the caller's reach (only AreaId when it is not 0) that are not deleted, each with
        /// its configuration, amenities, images, shelf label serials and its ongoing and upcoming bookings.
        /// </summary>
        public ConfiguredSpaceBooking GetConfiguredSpaceBookingList(AccessToken DecryptedAccessToken, long AreaId = 0)
        {
            ConfiguredSpaceBooking configuredSpaceBooking = new ConfiguredSpaceBooking();
            try
            {
                bool isSuperadmin = DecryptedAccessToken.Role == "superadmin";
                List<long> accessibleAreaIdList = AccessibleAreaIdList(DecryptedAccessToken);
                List<AreaSpaceConfigurations> configurations = _retailCamControlPanelContext.AreaSpaceConfigurations
                    .Where(w => (isSuperadmin || accessibleAreaIdList.Contains(w.AreaId)) && (AreaId == 0 || w.AreaId == AreaId)).ToList();
                List<long> areaIds = configurations.Select(s => s.AreaId).Distinct().ToList();
                List<Ffareas> areas = _retailCamControlPanelContext.Ffareas.Where(w => areaIds.Contains(w.Id) && w.IsDeleted == false).ToList();
                List<long> branchIds = areas.Select(s => s.BranchId).Distinct().ToList();
                List<Ffbranches> branches = _retailCamControlPanelContext.Ffbranches.Where(w => branchIds.Contains(w.Id)).ToList();
                List<AreaSpaceAmenities> amenities = areaSpaceAmenitiesService.GetAreaSpaceAmenities(s => areaIds.Contains(s.AreaId)).ToList();
                List<AreaSpaceImages> images = areaSpaceImagesService.GetAreaSpaceImages(s => areaIds.Contains(s.AreaId)).ToList();
                List<EslAreaSpaceLinks> eslLinks = eslAreaSpaceLinksService.GetEslAreaSpaceLinks(s => areaIds.Contains(s.AreaId)).ToList();
                List<Guid> eslIds = eslLinks.Select(s => s.EslId).ToList();
                List<EslTags> eslTags = _retailCamControlPanelContext.EslTags.Where(w => eslIds.Contains(w.Id)).ToList();
                List<ReturnRoomBookingObj> ongoing = GetOngoingBookingSchedules(DecryptedAccessToken, AreaId);
                List<ReturnRoomBookingObj> upcoming = GetUpcomingBookingSchedules(DecryptedAccessToken, AreaId);

                foreach (AreaSpaceConfigurations configuration in configurations)
                {
                    Ffareas area = areas.FirstOrDefault(f => f.Id == configuration.AreaId);
                    if (area == null)
                    {
                        continue;
                    }
                    List<Guid> areaEslIds = eslLinks.Where(w => w.AreaId == area.Id).Select(s => s.EslId).ToList();
                    List<string> areaEslSerials = eslTags.Where(w => areaEslIds.Contains(w.Id)).Select(s => s.Serial).ToList();
                    configuredSpaceBooking.ConfiguredSpaces.Add(new ConfiguredSpace
                    {
                        AreaId = area.Id,
                        AreaName = area.Name,
                        BranchId = area.BranchId,
                        BranchName = branches.Where(w => w.Id == area.BranchId).Select(s => s.BranchName).FirstOrDefault(),
                        Configuration = configuration,
                        Amenities = amenities.Where(w => w.AreaId == area.Id).Select(s => s.UniqueName).ToList(),
                        Images = images.FirstOrDefault(f => f.AreaId == area.Id),
                        EslSerial = areaEslSerials.Count() > 0 ? areaEslSerials.GetJoinString(",") : null,
                        OngoingBookings = ongoing.Where(w => w.RoomId == area.Id).ToList(),
                        UpcomingBookings = upcoming.Where(w => w.RoomId == area.Id).ToList()
                    });
                }
            }
            catch (Exception ex)
            {
                Utility.WriteLogs($"Error Message:{ex.Message}", @"ErrorLogs\", $"GetConfiguredSpaceBookingList-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
            }
            return configuredSpaceBooking;
        }

        /// <summary>
        /// The bookings in the caller's reach (only of AreaId when it is not 0), not cancelled, that have started and
        /// not yet ended (by UTC), earliest first, each "IN USE".
        /// </summary>
        public List<ReturnRoomBookingObj> GetOngoingBookingSchedules(AccessToken DecryptedAccessToken, long AreaId = 0)
        {
            DateTime utcNow = DateTime.UtcNow;
            return BookingsInReach(DecryptedAccessToken, AreaId)
                .Where(w => w.BookingStartDateTimeUtc <= utcNow && w.BookingStartDateTimeUtc.AddMinutes(w.BookingDuration) > utcNow)
                .Select(s => GetRoomBookingDetails(new BookingScheduleVM { BookingScheduleId = s.Id.ToString(), IsOccupied = true }, DecryptedAccessToken))
                .ToList();
        }

        /// <summary>
        /// The bookings in the caller's reach (only of AreaId when it is not 0), not cancelled, that start later than
        /// now (by UTC), earliest first, each "BOOKED".
        /// </summary>
        public List<ReturnRoomBookingObj> GetUpcomingBookingSchedules(AccessToken DecryptedAccessToken, long AreaId = 0)
        {
            DateTime utcNow = DateTime.UtcNow;
            return BookingsInReach(DecryptedAccessToken, AreaId)
                .Where(w => w.BookingStartDateTimeUtc > utcNow)
                .Select(s => GetRoomBookingDetails(new BookingScheduleVM { BookingScheduleId = s.Id.ToString(), IsOccupied = false }, DecryptedAccessToken))
                .ToList();
        }

        /// <summary>
        /// The bookings that are not cancelled of the areas in the caller's reach (only of AreaId when it is not 0), by
        /// UTC start.
        /// </summary>
        private List<BookingSchedules> BookingsInReach(AccessToken DecryptedAccessToken, long AreaId)
        {
            bool isSuperadmin = DecryptedAccessToken.Role == "superadmin";
            List<long> accessibleAreaIdList = AccessibleAreaIdList(DecryptedAccessToken);
            return bookingSchedulesService
                .GetBookingSchedules(s => (isSuperadmin || accessibleAreaIdList.Contains(s.AreaId)) && (AreaId == 0 || s.AreaId == AreaId)
                    && s.BookingStatus != (int)WorkspaceBookingStatus.Cancel)
                .OrderBy(o => o.BookingStartDateTimeUtc)
                .ToList();
        }

        /// <summary>
        /// The branches of the caller's company that its user may access.
        /// </summary>
        private List<long> AccessibleBranchIdList(AccessToken DecryptedAccessToken)
        {
            List<long> userBranchIds = Utility.AccessibleBranchIds(DecryptedAccessToken);
            return _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == DecryptedAccessToken.CompanyID && userBranchIds.Contains(w.Id)).Select(s => s.Id).ToList();
        }

        private List<long> AccessibleAreaIdList(AccessToken DecryptedAccessToken)
        {
            List<long> accessibleBranchIdList = AccessibleBranchIdList(DecryptedAccessToken);
            return _retailCamControlPanelContext.Ffareas.Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s => s.Id).ToList();
        }
    }
}
