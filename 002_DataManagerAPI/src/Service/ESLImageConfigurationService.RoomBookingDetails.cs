/*
 * Reads room bookings for display on ESL tags, looks up users, creates company locations and
 * deletes bookings, all through the shared database context and the booking, ESL-link and location
 * services. Every method that scopes data treats the role "superadmin" as unrestricted. Other
 * roles are limited to branches of the token's company that also appear in the token's accessible
 * branch ids, and to the areas of those branches. Exceptions are caught and swallowed, so callers
 * get a default value (empty list, empty object, "Failed" or false) instead of an error.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Services;
using DataManagerAPI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataManagerAPI.Service
{
    public partial class ESLImageConfigurationService: IESLImageConfigurationService
    {
        /// <summary>
        /// Returns one entry per booking schedule of the area. On any exception the caller gets an
        /// empty list, because the result is only assigned once the projection completes.
        /// </summary>
        public List<ReturnRoomBookingObj> GetRoomBookingDetailByAreaId(long areaId, AccessToken DecryptedAccessToken)
        {
            var returnRoomBookingObjs = new List<ReturnRoomBookingObj>();
            try
            {
                // Branches must belong to the token's company and be among the token's accessible
                // branch ids. The area filter on the next line therefore yields zero or one id:
                // the requested area, only when it sits in such a branch.
                var accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == DecryptedAccessToken.CompanyID && Helpers.Utility.AccessibleBranchIds(DecryptedAccessToken).Contains(w.Id)).Select(s => s.Id).ToList();
                var accessibleAreaIdList = _retailCamControlPanelContext.Ffareas.Where(w => accessibleBranchIdList.Contains(w.BranchId) && w.Id == areaId).Select(s => s.Id).ToList();
                var bookingSchedules = new List<BookingSchedules>();
                var thisAreaLink = new List<Guid>();
                var thisEslTag = new List<string>();
                var thisFFcSerial = new List<long>();
                var thisCameraName = new List<string>();

                // For non-superadmins an inaccessible area leaves every list below empty, so the
                // result is an empty list. Superadmins query by areaId directly, with no company
                // check.
                if (DecryptedAccessToken.Role != "superadmin")
                {
                    bookingSchedules = bookingSchedulesService.GetBookingSchedules(s => accessibleAreaIdList.Contains(s.AreaId)).ToList();
                    thisAreaLink = eslAreaSpaceLinksService.GetEslAreaSpaceLinks(s => accessibleAreaIdList.Contains(s.AreaId)).Select(s => s.EslId).ToList();
                    // ESL counter serials are found by following area-to-ESL links to the tags.
                    // Camera serials are found through area-camera links to cameras.
                    thisEslTag = _retailCamControlPanelContext.EslTags.Where(w => thisAreaLink.Contains(w.Id)).Select(s => s.CounterSerial).ToList();
                    thisFFcSerial = _retailCamControlPanelContext.AreaCameraLinks.Where(s => accessibleAreaIdList.Contains(s.AreaId)).Select(s => s.CameraId).ToList();
                    thisCameraName = _retailCamControlPanelContext.Ffcameras.Where(s => thisFFcSerial.Contains(s.Id)).Select(w => w.Serial).ToList();
                }
                else
                {
                    bookingSchedules = bookingSchedulesService.GetBookingSchedules(w=>w.AreaId == areaId).ToList();
                    thisAreaLink = eslAreaSpaceLinksService.GetEslAreaSpaceLinks(s => s.AreaId == areaId).Select(s => s.EslId).ToList();
                    thisEslTag = _retailCamControlPanelContext.EslTags.Where(w => thisAreaLink.Contains(w.Id)).Select(s => s.CounterSerial).ToList();
                    thisFFcSerial = _retailCamControlPanelContext.AreaCameraLinks.Where(s => s.AreaId == areaId).Select(s => s.CameraId).ToList();
                    thisCameraName = _retailCamControlPanelContext.Ffcameras.Where(s => thisFFcSerial.Contains(s.Id)).Select(w => w.Serial).ToList();
                }
                    // The ESL and camera serials belong to the area rather than to a booking, so
                    // every entry carries the same comma-joined strings, or null when none exist.
                    // End times are start plus BookingDuration minutes, e.g. 09:00 with 90 gives
                    // 10:30. Status is always "Successful".
                    returnRoomBookingObjs = bookingSchedules.Select(s => new ReturnRoomBookingObj
                    {
                        BookingId = s.Id,
                        BookedByPersonName = s.UserId == 0 ? null : GetUsers(s.UserId, DecryptedAccessToken) == null ? null : GetUsers(s.UserId, DecryptedAccessToken).Name,
                        ScheduledStartDateTimeLocal = s.BookingStartDateTime,
                        ScheduledEndDateTimeLocal = s.BookingStartDateTime.AddMinutes(s.BookingDuration),
                        ScheduleStartDateTimeUTC = s.BookingStartDateTimeUtc,
                        ScheduleEndDateTimeUTC = s.BookingStartDateTimeUtc.AddMinutes(s.BookingDuration),
                        RoomBookingStatus = "Successful",
                        EslSerial = thisEslTag.Count() > 0 ? thisEslTag.GetJoinString(",") : null,
                        FfcSerial = thisCameraName.Count() > 0 ? thisCameraName.GetJoinString(",") : null,
                        RoomId = s.AreaId,
                        BookingDisplayId = s.BookingId,
                        IsPushedToEsl = s.IsPushedToEsl
                    }).ToList();
                
            }
            catch (Exception ex)
            {
            }
            return returnRoomBookingObjs;
        }


        /// <summary>
        /// Returns a single booking's details, or an empty object when the id is blank, cannot be
        /// parsed, is not found or lies outside the caller's areas.
        /// </summary>
        public ReturnRoomBookingObj GetRoomBookingDetails(BookingScheduleVM bookingScheduleObj, AccessToken DecryptedAccessToken)
        {
            var returnRoomBookingObj = new ReturnRoomBookingObj();
            try
            {
                var accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == DecryptedAccessToken.CompanyID && Helpers.Utility.AccessibleBranchIds(DecryptedAccessToken).Contains(w.Id)).Select(s => s.Id).ToList();
                // Unlike the area-list method, this takes every area of the accessible branches,
                // since the booking's area is not known yet.
                var accessibleAreaIdList = _retailCamControlPanelContext.Ffareas.Where(w => accessibleBranchIdList.Contains(w.BranchId)).Select(s => s.Id).ToList();

                var bookingScheduleId = bookingScheduleObj.BookingScheduleId;
                var isOccupied = bookingScheduleObj.IsOccupied;
                // A blank id becomes Guid.Empty. A malformed id makes Guid.Parse throw, which the
                // catch turns into an empty result.
                var bookingId = !bookingScheduleId.IsNullOrEmpty() ? Guid.Parse(bookingScheduleId) : new Guid();
                if (bookingId != Guid.NewGuid())
                {
                    var thisBookingSchedule = bookingSchedulesService.GetBookingSchedule(s => s.Id == bookingId);
                    if (DecryptedAccessToken.Role != "superadmin")
                    {
                        // Non-superadmins re-query with the area restriction, replacing the
                        // unrestricted lookup, so a booking in another company's area comes back
                        // empty.
                        thisBookingSchedule = bookingSchedulesService.GetBookingSchedule(s => accessibleAreaIdList.Contains(s.AreaId) && s.Id == bookingId);
                    }

                    if(!thisBookingSchedule.IsNullOrEmpty()) { 


                        var ffbranch = _retailCamControlPanelContext.Ffbranches.Where(s => s.Id == thisBookingSchedule.SiteId).FirstOrDefault();

                        var eslSpaceLinks = eslAreaSpaceLinksService.GetEslAreaSpaceLinks(s => s.AreaId == thisBookingSchedule.AreaId).ToList();
                        // get all esl tag serial associated with this area
                        var eslTagSerial = new List<string>();
                        var eslCounterSerial = new List<string>();
                        // Both branches read the tags linked to the booking's area. Only the
                        // superadmin branch removes duplicate counter serials.
                        if (DecryptedAccessToken.Role != "superadmin")
                        {
                            var normaluser = eslSpaceLinks.Where(s => accessibleAreaIdList.Contains(s.AreaId)).Select(w => w.EslId).ToList();
                            var normaluserInfo = _retailCamControlPanelContext.EslTags.Where(s => normaluser.Contains(s.Id)).ToList();

                            eslTagSerial = normaluserInfo.Select(s => s.Serial).ToList();
                            eslCounterSerial = normaluserInfo.Select(s => s.CounterSerial).ToList();
                        }
                        else
                        {
                            var metauser = eslSpaceLinks.Select(w => w.EslId).ToList();
                            var metauserInfo = _retailCamControlPanelContext.EslTags.Where(s => metauser.Contains(s.Id)).ToList();

                            eslTagSerial = metauserInfo.Select(s => s.Serial).ToList();
                            eslCounterSerial = metauserInfo.Select(s => s.CounterSerial).Distinct().ToList();
                        }

                        returnRoomBookingObj.BookingId = thisBookingSchedule.Id;
                        // A UserId of 0 means no booker name. Otherwise GetUsers may run twice,
                        // and a missing user also yields null.
                        returnRoomBookingObj.BookedByPersonName = thisBookingSchedule.UserId == 0 ? null : GetUsers(thisBookingSchedule.UserId, DecryptedAccessToken) == null ? null : GetUsers(thisBookingSchedule.UserId, DecryptedAccessToken).Name;
                        returnRoomBookingObj.ScheduleStartDateTimeUTC = thisBookingSchedule.BookingStartDateTimeUtc;
                        returnRoomBookingObj.ScheduleEndDateTimeUTC = thisBookingSchedule.BookingStartDateTimeUtc.AddMinutes(thisBookingSchedule.BookingDuration);
                        returnRoomBookingObj.ScheduledStartDateTimeLocal = thisBookingSchedule.BookingStartDateTime;
                        returnRoomBookingObj.ScheduledEndDateTimeLocal = thisBookingSchedule.BookingStartDateTime.AddMinutes(thisBookingSchedule.BookingDuration);
                        // Formats a 12-hour range in the current culture, e.g. 09:00 to 10:30
                        // gives "09:00 AM - 10:30 AM".
                        returnRoomBookingObj.ScheduleStartEndTimeLocal = returnRoomBookingObj.ScheduledStartDateTimeLocal.ToString("hh:mm tt") + " - " + returnRoomBookingObj.ScheduledEndDateTimeLocal.ToString("hh:mm tt");
                        // The status is taken from the request's IsOccupied flag, not from the
                        // stored schedule.
                        returnRoomBookingObj.RoomBookingStatus = isOccupied ?"IN USE" : "BOOKED";
                        returnRoomBookingObj.EslSerial = eslTagSerial.Count() > 0 ? eslTagSerial.GetJoinString(",") : null;
                        // FfcSerial is filled from the counter serials of the area's ESL tags,
                        // joined with commas.
                        returnRoomBookingObj.FfcSerial = eslCounterSerial.Count() > 0 ? eslCounterSerial.GetJoinString(",") : null;
                        returnRoomBookingObj.RoomId = thisBookingSchedule.AreaId;
                        returnRoomBookingObj.BookingDisplayId = thisBookingSchedule.BookingId;
                        returnRoomBookingObj.IsPushedToEsl = thisBookingSchedule.IsPushedToEsl;


                    }
                } 
            }
            catch (Exception ex)
            {
            }
            return returnRoomBookingObj;
        }

        /// <summary>
        /// FirstOrDefault yields null when no user has the id. The pre-built empty Users object is
        /// returned only if the query throws. The token is not used.
        /// </summary>
        public Users GetUsers(long userId, AccessToken DecryptedAccessToken)
        {
            var users = new Users();
            try
            {
                users = _retailCamControlPanelContext.Users.Where(s => s.Id == userId).FirstOrDefault();
            }
            catch (Exception ex)
            {
            }
            return users;
        }



        /// <summary>
        /// Returns the new location's id from the locations service, or "Failed" when the input is
        /// null or empty, has CompanyId 0, targets another company for a non-superadmin, repeats a
        /// name or throws.
        /// </summary>
        public string CreateLocation( Locations locations, AccessToken DecryptedAccessToken)
        {
            var id = "Failed";
            try
            {
                // Superadmins may create locations for any company. Other roles only for the
                // company in their token.
                if (!locations.IsNullOrEmpty() && locations.CompanyId != 0
                    && (DecryptedAccessToken.Role == "superadmin" || locations.CompanyId == DecryptedAccessToken.CompanyID))
                {
                    var existingLocation = new List<Locations>();
                    if (DecryptedAccessToken.Role != "superadmin")
                    {
                        existingLocation = locationsService.GetLocations(s => s.CompanyId == locations.CompanyId && s.Name == locations.Name).ToList();
                    }
                    else
                    {
                        existingLocation = locationsService.GetLocations(s => s.CompanyId == locations.CompanyId && s.Name == locations.Name).ToList();
                    }

                    // Names are unique per company. A second location with the same name and
                    // company is not created, and "Failed" is returned.
                    if (existingLocation.Count() == 0 )
                    {
                        // that means it does not exist
                        id = locationsService.CreateLocations(locations);

                    }
                }
            }
            catch (Exception ex)
            {
            }
            return id;
        }


        /// <summary>
        /// Returns false for a blank id, a booking that is not found, or any exception, including a
        /// malformed Guid. A non-superadmin whose branches do not include the booking's site gets
        /// true although nothing is deleted.
        /// </summary>
        public bool DeleteRoomBooking(string BookingScheduleId, AccessToken DecryptedAccessToken)
        {
            var status = true;
            try
            {
                if (BookingScheduleId.IsNullOrEmpty() == false)
                {

                    var accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w => w.CompanyId == DecryptedAccessToken.CompanyID && Helpers.Utility.AccessibleBranchIds(DecryptedAccessToken).Contains(w.Id)).Select(s => s.Id).ToList();
                    var thisBookingSchedule = bookingSchedulesService.GetBookingSchedulesById(Guid.Parse(BookingScheduleId));
                    if (!thisBookingSchedule.IsNullOrEmpty())
                    {
                        // && binds tighter than ||, so superadmins always pass. Other roles pass
                        // only when the booking's SiteId is among their accessible branches.
                        if(DecryptedAccessToken.Role != "superadmin" && accessibleBranchIdList.Contains(thisBookingSchedule.SiteId) == true || DecryptedAccessToken.Role == "superadmin")
                        {
                            // The schedule is deleted first, then its Airflow task is removed by
                            // booking id. If the Airflow call throws, the schedule stays deleted
                            // and false is returned.
                            bookingSchedulesService.DeleteBookingSchedules(thisBookingSchedule);
                            // Mended: the booking's Airflow runs were left scheduled for a booking that no longer exists.
                            new AirflowService(_retailCamControlPanelContext).DeleteWorkspaceAirflowDagTask(thisBookingSchedule.Id);
                        }

                    }
                    else
                    {
                        status = false;
                    }
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception ex)
            {
                status = false;
            }
            return status;
        }
    }
}
