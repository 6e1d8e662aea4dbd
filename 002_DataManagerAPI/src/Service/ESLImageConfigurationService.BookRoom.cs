/*
 * Creates a room booking for the caller described by an access token, in two variants: BookRoom
 * checks for time clashes itself and returns a bare BookingReturn, while BookingRoom hands the
 * checks to BookRoomValidation and wraps the outcome in a ResponseVM. Both first confirm that the
 * caller is a superadmin or may use the requested room and location. They then build a
 * BookingSchedules record with a fresh Guid, with its start converted from the branch's timezone
 * to UTC, and save it through bookingSchedulesService. After saving, they start Airflow DAG runs
 * keyed on the schedule Id, link the room to the location if no link exists, and read the stored
 * booking back through GetRoomBookingDetails to get its display id. Failed DAG triggers are only
 * logged, and any exception is caught, logged to a timestamped file and turned into an empty or
 * failed response.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Services;
using System;
using System.Linq;

namespace DataManagerAPI.Service
{
    public partial class ESLImageConfigurationService : IESLImageConfigurationService
    {
        /// <summary>
        /// Returns a BookingReturn filled from the saved booking. It returns a freshly constructed,
        /// empty BookingReturn when access is refused, when the slot overlaps an existing booking,
        /// when the area is missing or deleted, when the location lookup gives null, or when an
        /// exception is thrown, so all of these cases produce the same object.
        /// </summary>
        public BookingReturn BookRoom(RoomBookingObj roomBookingObj, AccessToken DecryptedAccessToken)
        {
            // Starts as an empty result, so every path that does not reach the final assignment
            // returns it unchanged.
            BookingReturn serviceResponse = new BookingReturn();
            try
            {
                // Expected Output for System
                long bookingId = 0;

                var roomBookingStartsAt = roomBookingObj.StartDateTime;
                // The requested slot runs from StartDateTime to StartDateTime plus BookingDuration
                // minutes; for example 10:00 with 45 gives 10:00 to 10:45. Both ends stay in the
                // request's own time, which is compared with the existing bookings' local start
                // and end times below.
                var roomBookingEndsAt = roomBookingObj.StartDateTime.AddMinutes(roomBookingObj.BookingDuration);

                // Set inside the ForEach lambda below; a single overlapping booking is enough to
                // skip creation.
                bool IsOverlap = false;

                //Validation for All or Specified Branches and Area and Locations
                var accessibleBranchIdList =
                     _retailCamControlPanelContext
                    .Ffbranches
                    .Where(w => w.CompanyId == DecryptedAccessToken.CompanyID
                            && Utility.AccessibleBranchIds(DecryptedAccessToken).Contains(w.Id)
                    )
                    .Select(s => s.Id).ToList();

                // Non-empty only when the requested RoomId is an area inside one of the caller's
                // accessible branches of the caller's company.
                var roomWithSpecifiedBranches = _retailCamControlPanelContext
                               .Ffareas
                               .Where(w => accessibleBranchIdList.Contains(w.BranchId)
                                    && w.Id == roomBookingObj.RoomId)
                               .Select(s => s.Id).ToList();

                // Non-empty only when the requested location id belongs to the caller's company.
                var roomWithSpecifiedLocations =
                      locationsService.GetLocations(s => s.CompanyId == DecryptedAccessToken.CompanyID
                          && s.Id == roomBookingObj.Locations)
                          .Select(w => w.Id).ToList();

                // A superadmin role bypasses all three checks. Any other role needs an accessible
                // branch, the room inside such a branch and the location in the company; otherwise
                // nothing is booked and the empty result is returned.
                if (DecryptedAccessToken.Role == "superadmin" || (roomWithSpecifiedBranches.Count() > 0
                    && accessibleBranchIdList.Count() > 0 && roomWithSpecifiedLocations.Count() > 0))
                {
                    // Existing bookings for this area, each compared with the requested slot using
                    // Itenso.TimePeriod ranges.
                    var returnedData = GetRoomBookingDetailByAreaId(roomBookingObj.RoomId, DecryptedAccessToken);
                    returnedData.ForEach(s =>
                    {
                        // For example, an existing 10:30 to 11:00 booking overlaps a requested
                        // 10:00 to 10:45 slot, so IsOverlap becomes true.
                        var TimeRange1 = new Itenso.TimePeriod.TimeRange(s.ScheduledStartDateTimeLocal, s.ScheduledEndDateTimeLocal, false);
                        var TimeRange2 = new Itenso.TimePeriod.TimeRange(roomBookingStartsAt, roomBookingEndsAt, false);

                        //Checks for Overlap
                        if (TimeRange1.OverlapsWith(TimeRange2))
                        {
                            TimeRange1.ExpandTo(TimeRange2);
                            // Only this flag leaves the lambda, and the loop still runs over the
                            // remaining bookings after a match.
                            IsOverlap = true;
                        }
                    });

                    // The booking is created only when no existing booking overlaps; otherwise the
                    // empty result is returned.
                    if (!IsOverlap)
                    {
                        // Reads the area again without the branch filter but excluding
                        // soft-deleted areas, so even a superadmin, who skipped the access checks,
                        // cannot book a deleted room.
                        var thisArea = _retailCamControlPanelContext
                           .Ffareas.Where(s => s.Id == roomBookingObj.RoomId && s.IsDeleted == false)
                           .FirstOrDefault();

                        var thisLocation = locationsService.GetLocations(s => s.Id == roomBookingObj.Locations);

                        // Booking goes ahead only when the area exists and is not deleted and the
                        // location query result is not null.
                        if (thisArea != null && thisLocation != null)
                        {
                            // This number is stored as the record's BookingId; the id shown to the
                            // caller later comes from BookingDisplayId instead.
                            bookingId = Utility.GetAvailableNumber(5, 1);
                            var thisBranch = _retailCamControlPanelContext
                                .Ffbranches
                                .Where(s => s.Id == thisArea.BranchId)
                                .FirstOrDefault();
                            // The branch's Timezone is taken as the zone of the requested
                            // StartDateTime; a missing branch or an empty timezone falls back to
                            // the string UTC.
                            var desiredTimezone = (thisBranch != null && !thisBranch.Timezone.IsNullOrEmpty()) ? thisBranch.Timezone : "UTC";
                            // This UTC start is stored on the record and also drives the DAG
                            // execution dates and the future-start test below.
                            var bookingStartDatetimeUtc = Utility.ConvertDateTimeToDifferentTimeZone(roomBookingObj.StartDateTime, desiredTimezone, "UTC");
                            // The record keeps the local start and duration as requested. UserId
                            // is the supplied UserId only for on-behalf bookings and otherwise the
                            // caller's own UserID from the token.
                            var bookingSchedules = new BookingSchedules
                            {
                                Id = Guid.NewGuid(),
                                SiteId = thisArea.BranchId,
                                BookingTitle = roomBookingObj.BookingTitle,
                                BookingStartDateTime = roomBookingObj.StartDateTime,
                                BookingDuration = roomBookingObj.BookingDuration,
                                BookingTypeEnum = roomBookingObj.BookingType,
                                LocationId = roomBookingObj.Locations,
                                AreaId = roomBookingObj.RoomId,
                                UserId = (roomBookingObj.IsBookingOnBehalf) ? roomBookingObj.UserId : DecryptedAccessToken.UserID,
                                BookingId = bookingId,
                                BookingStartDateTimeUtc = bookingStartDatetimeUtc,
                            };

                            // The first two DAGs are triggered for every booking that reaches this
                            // point; the third only when the booking starts in the future.
                            var dagName = "sync-booking-details";
                            var dagName2 = "check-booked-room-occupancy";
                            var dagName3 = "check-room-availability";
                            // The sync run id is derived from the new schedule Id and set on the
                            // record before it is saved, so the stored row carries it; the other
                            // two run ids are not stored.
                            var dagRunId = Utility.GenerateRunDagId(dagName, bookingSchedules.Id.ToString());
                            bookingSchedules.DagRunIds = dagRunId;

                            // Saved before GetRoomBookingDetails and the DAG triggers, which refer
                            // to the booking only by this Id.
                            bookingSchedulesService
                                .CreateBookingSchedules(bookingSchedules);

                            var dagRunId2 = Utility.GenerateRunDagId(dagName2, bookingSchedules.Id.ToString());
                            var dagRunId3 = Utility.GenerateRunDagId(dagName3, bookingSchedules.Id.ToString());

                            // The sync run is dated two minutes before the UTC start. Its
                            // milliseconds do not come from that date: the interpolated format
                            // string embeds the current UTC millisecond as literal digits, so a
                            // 09:00 UTC start gives a value such as 08:58:00.347Z.
                            var triggerDagPayload = new TriggerDagPayload
                            {
                                dag_run_id = dagRunId,
                                execution_date = bookingStartDatetimeUtc.AddMinutes(-2).ToString($"yyyy-MM-ddTHH:mm:ss.{DateTime.UtcNow.Millisecond:D3}Z"),
                                conf = new TriggerDagConfigPayload
                                {
                                    BookingScheduleId = bookingSchedules.Id.ToString()
                                }
                            };

                            // The occupancy run is dated at the UTC start itself, with
                            // milliseconds taken the same way, and also carries the AreaId.
                            var triggerDagPayload2 = new TriggerDagPayload
                            {
                                dag_run_id = dagRunId2,
                                execution_date = bookingStartDatetimeUtc.ToString($"yyyy-MM-ddTHH:mm:ss.{DateTime.UtcNow.Millisecond:D3}Z"),
                                conf = new TriggerDagConfigPayload
                                {
                                    BookingScheduleId = bookingSchedules.Id.ToString(),
                                    AreaId = bookingSchedules.AreaId
                                }
                            };

                            var bookingScheduleVM = new BookingScheduleVM
                            {
                                IsOccupied = false,
                                BookingScheduleId = bookingSchedules.Id.ToString()
                            };

                            // Reads the just-saved booking back by its Id; only its EslSerial and
                            // FfcSerial are used, in the availability payload.
                            var returnResult = GetRoomBookingDetails(bookingScheduleVM, DecryptedAccessToken);

                            // Both triggers are sent before either result is checked. A failure
                            // only writes an error log file named with the UTC time to the second,
                            // and the booking stays saved.
                            var result = Utility.TriggerAirflowDAG(dagName, triggerDagPayload.Serialize());
                            var result2 = Utility.TriggerAirflowDAG(dagName2, triggerDagPayload2.Serialize());
                            if (!result.IsSuccessful)
                            {
                                Utility.WriteLogs($"Content: {result.Message}", @"ErrorLogs\", $"BookRoom-TriggerDagSyncEslDag-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
                            }
                            if (!result2.IsSuccessful)
                            {
                                Utility.WriteLogs($"Content: {result2.Message}", @"ErrorLogs\", $"BookRoom-TriggerDagCheckBookedRoomOccupancy-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
                            }
                            // Do not attempt to refresh as Airflow itself will trigger CheckRoomAvailability based on next run time, in case there are overlapping bookings
                            if (bookingStartDatetimeUtc > DateTime.UtcNow)
                            {
                                // The availability run is dated now rather than at the booking
                                // time and is keyed by area and the two serials instead of the
                                // schedule Id.
                                var triggerDagPayload3 = new TriggerDagPayload
                                {
                                    dag_run_id = dagRunId3,
                                    execution_date = DateTime.UtcNow.ToString($"yyyy-MM-ddTHH:mm:ss.{DateTime.UtcNow.Millisecond:D3}Z"),
                                    conf = new TriggerDagConfigPayload
                                    {
                                        AreaId = bookingSchedules.AreaId,
                                        EslSerial = returnResult.EslSerial,
                                        FfcSerial = returnResult.FfcSerial
                                    }
                                };
                                // As with the other runs, a failed trigger is logged and
                                // processing continues.
                                var result3 = Utility.TriggerAirflowDAG(dagName3, triggerDagPayload3.Serialize());
                                if (!result3.IsSuccessful)
                                {
                                    Utility.WriteLogs($"Content: {result3.Message}", @"ErrorLogs\", $"BookRoom-TriggerDagCheckRoomAvailability-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
                                }
                            }

                            // A link between this room and location is added only when the lookup
                            // returns null or empty, so repeated bookings of the same pair add no
                            // duplicate link.
                            var checkLocationAreaLink = locationAreaLinkService
                                .GetLocationAreaLink(s => s.AreaId == roomBookingObj.RoomId && s.LocationId == roomBookingObj.Locations);
                            if (checkLocationAreaLink.IsNullOrEmpty())
                            {
                                var newLocationAreaLink = new LocationAreaLinks
                                {
                                    AreaId = roomBookingObj.RoomId,
                                    LocationId = roomBookingObj.Locations
                                };
                                locationAreaLinkService
                                       .CreateLocationAreaLinks(newLocationAreaLink);
                            }
                            var newBookingScheduleVM = new BookingScheduleVM
                            {
                                BookingScheduleId = bookingSchedules.Id.ToString(),
                                IsOccupied = false
                            };
                            // A second read-back, made after the link step. Its BookingDisplayId
                            // becomes the BookingId returned to the caller, while title, start and
                            // duration come from the record built here.
                            var newReturnResult = GetRoomBookingDetails(newBookingScheduleVM, DecryptedAccessToken);

                            serviceResponse = new BookingReturn
                            {
                                BookingId = newReturnResult.BookingDisplayId,
                                BookingTitle = bookingSchedules.BookingTitle,
                                BookingDateTime = bookingSchedules.BookingStartDateTime,
                                Duration = bookingSchedules.BookingDuration
                            };
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure, including one raised after the schedule was already saved, discards
                // the result and returns an empty BookingReturn.
                serviceResponse = new BookingReturn();

                // Only the exception message is logged, to a file named with the UTC time to the
                // second.
                Utility.WriteLogs($"Error Message:{ex.Message.ToString()}", @"ErrorLogs\", $"BookRoom-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
            }
            return serviceResponse;
        }

        /// <summary>
        /// Same booking flow as BookRoom, but the overlap and slot checks are done by
        /// BookRoomValidation, and the outcome comes back as a ResponseVM with IsSuccessful,
        /// ErrorMessage, Message and Data. When the access check fails, or the area or location
        /// lookup fails, the freshly constructed ResponseVM is returned with no field set here.
        /// </summary>
        public ResponseVM BookingRoom(RoomBookingObj roomBookingObj, AccessToken DecryptedAccessToken)
        {
            ResponseVM serviceResponse = new ResponseVM();
            // Filled only on the success path and then placed in Data.
            BookingReturn newServiceResponse = new BookingReturn();
            try
            {
                // Expected Output for System
                long bookingId = 0;

                //Validation for All or Specified Branches and Area and Locations
                var accessibleBranchIdList =
                     _retailCamControlPanelContext
                    .Ffbranches
                    .Where(w => w.CompanyId == DecryptedAccessToken.CompanyID
                            && Utility.AccessibleBranchIds(DecryptedAccessToken).Contains(w.Id)
                    )
                    .Select(s => s.Id).ToList();

                var roomWithSpecifiedBranches = _retailCamControlPanelContext
                               .Ffareas
                               .Where(w => accessibleBranchIdList.Contains(w.BranchId)
                                    && w.Id == roomBookingObj.RoomId)
                               .Select(s => s.Id).ToList();

                var roomWithSpecifiedLocations =
                              locationsService.GetLocations(s => s.CompanyId == DecryptedAccessToken.CompanyID && s.Id == roomBookingObj.Locations)
                              .Select(w => w.Id).ToList();

                // Same access rule as BookRoom: a superadmin bypasses it; any other role needs the
                // branch, room and location checks to be non-empty.
                if (DecryptedAccessToken.Role == "superadmin" || (roomWithSpecifiedBranches.Count() > 0
                    && accessibleBranchIdList.Count() > 0 && roomWithSpecifiedLocations.Count() > 0))
                {
                    // Copies only the fields the validation needs. BranchId comes from the request
                    // here, while the saved record's SiteId comes from the area's own BranchId.
                    var roomBookingValidationObj = new RoomBookingValidationObj();
                    roomBookingValidationObj.RoomId = roomBookingObj.RoomId;
                    roomBookingValidationObj.BranchId = roomBookingObj.BranchId;
                    roomBookingValidationObj.StartDateTime = roomBookingObj.StartDateTime;
                    roomBookingValidationObj.BookingDuration = roomBookingObj.BookingDuration;
                    roomBookingValidationObj.Locations = roomBookingObj.Locations;

                    var returnOjb = BookRoomValidation(roomBookingValidationObj, DecryptedAccessToken);

                    // A failed validation is passed back with its flag and message, and nothing is
                    // created.
                    if (!returnOjb.IsSuccessful)
                    {
                        serviceResponse.IsSuccessful = returnOjb.IsSuccessful;
                        serviceResponse.ErrorMessage = returnOjb.ErrorMessage;
                    }
                    else
                    {
                        // A validation that succeeds but still carries a non-empty message is also
                        // returned without booking, with IsSuccessful copied as true; only a
                        // success with a null or empty message goes on to create the booking.
                        if (returnOjb.ErrorMessage != "" && returnOjb.ErrorMessage != null)
                        {
                            serviceResponse.IsSuccessful = returnOjb.IsSuccessful;
                            serviceResponse.ErrorMessage = returnOjb.ErrorMessage;
                        }
                        else
                        {
                            // As in BookRoom, soft-deleted areas are excluded even when the access
                            // checks were bypassed.
                            var thisArea = _retailCamControlPanelContext
                               .Ffareas.Where(s => s.Id == roomBookingObj.RoomId && s.IsDeleted == false)
                               .FirstOrDefault();

                            var thisLocation = locationsService.GetLocations(s => s.Id == roomBookingObj.Locations);

                            if (thisArea != null && thisLocation != null)
                            {
                                // Stored as BookingId; the caller later sees BookingDisplayId
                                // instead.
                                bookingId = Utility.GetAvailableNumber(5, 1);
                                var thisBranch = _retailCamControlPanelContext
                                    .Ffbranches
                                    .Where(s => s.Id == thisArea.BranchId)
                                    .FirstOrDefault();
                                // Same timezone fallback as BookRoom: the branch's zone, or UTC
                                // when the branch or its timezone is missing.
                                var desiredTimezone = (thisBranch != null && !thisBranch.Timezone.IsNullOrEmpty()) ? thisBranch.Timezone : "UTC";
                                var bookingStartDatetimeUtc = Utility.ConvertDateTimeToDifferentTimeZone(roomBookingObj.StartDateTime, desiredTimezone, "UTC");
                                var bookingSchedules = new BookingSchedules
                                {
                                    Id = Guid.NewGuid(),
                                    SiteId = thisArea.BranchId,
                                    BookingTitle = roomBookingObj.BookingTitle,
                                    BookingStartDateTime = roomBookingObj.StartDateTime,
                                    BookingDuration = roomBookingObj.BookingDuration,
                                    BookingTypeEnum = roomBookingObj.BookingType,
                                    LocationId = roomBookingObj.Locations,
                                    AreaId = roomBookingObj.RoomId,
                                    UserId = (roomBookingObj.IsBookingOnBehalf) ? roomBookingObj.UserId : DecryptedAccessToken.UserID,
                                    BookingId = bookingId,
                                    BookingStartDateTimeUtc = bookingStartDatetimeUtc,
                                };

                                var dagName = "sync-booking-details";
                                var dagName2 = "check-booked-room-occupancy";
                                var dagName3 = "check-room-availability";
                                // The sync run id is stored on the record before it is saved; the
                                // other two are not.
                                var dagRunId = Utility.GenerateRunDagId(dagName, bookingSchedules.Id.ToString());
                                bookingSchedules.DagRunIds = dagRunId;

                                bookingSchedulesService
                                    .CreateBookingSchedules(bookingSchedules);

                                var dagRunId2 = Utility.GenerateRunDagId(dagName2, bookingSchedules.Id.ToString());
                                var dagRunId3 = Utility.GenerateRunDagId(dagName3, bookingSchedules.Id.ToString());

                                // Same execution dates as BookRoom: two minutes before the UTC
                                // start for sync and the start itself for occupancy, each with the
                                // current UTC millisecond embedded in the format.
                                var triggerDagPayload = new TriggerDagPayload
                                {
                                    dag_run_id = dagRunId,
                                    execution_date = bookingStartDatetimeUtc.AddMinutes(-2).ToString($"yyyy-MM-ddTHH:mm:ss.{DateTime.UtcNow.Millisecond:D3}Z"),
                                    conf = new TriggerDagConfigPayload
                                    {
                                        BookingScheduleId = bookingSchedules.Id.ToString()
                                    }
                                };

                                var triggerDagPayload2 = new TriggerDagPayload
                                {
                                    dag_run_id = dagRunId2,
                                    execution_date = bookingStartDatetimeUtc.ToString($"yyyy-MM-ddTHH:mm:ss.{DateTime.UtcNow.Millisecond:D3}Z"),
                                    conf = new TriggerDagConfigPayload
                                    {
                                        BookingScheduleId = bookingSchedules.Id.ToString(),
                                        AreaId = bookingSchedules.AreaId
                                    }
                                };

                                var bookingScheduleVM = new BookingScheduleVM
                                {
                                    IsOccupied = false,
                                    BookingScheduleId = bookingSchedules.Id.ToString()
                                };

                                // Read back by the new Id to get the serials for the availability
                                // run.
                                var returnResult = GetRoomBookingDetails(bookingScheduleVM, DecryptedAccessToken);

                                // Trigger failures are logged to files without the BookRoom prefix
                                // and do not change IsSuccessful.
                                var result = Utility.TriggerAirflowDAG(dagName, triggerDagPayload.Serialize());
                                var result2 = Utility.TriggerAirflowDAG(dagName2, triggerDagPayload2.Serialize());
                                if (!result.IsSuccessful)
                                {
                                    Utility.WriteLogs($"Content: {result.Message}", @"ErrorLogs\", $"TriggerDagSyncEslDag-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
                                }
                                if (!result2.IsSuccessful)
                                {
                                    Utility.WriteLogs($"Content: {result2.Message}", @"ErrorLogs\", $"TriggerDagCheckBookedRoomOccupancy-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
                                }
                                // Do not attempt to refresh as Airflow itself will trigger CheckRoomAvailability based on next run time, in case there are overlapping bookings
                                if (bookingStartDatetimeUtc > DateTime.UtcNow)
                                {
                                    // The availability run is dated now and keyed by area and
                                    // serials, as in BookRoom.
                                    var triggerDagPayload3 = new TriggerDagPayload
                                    {
                                        dag_run_id = dagRunId3,
                                        execution_date = DateTime.UtcNow.ToString($"yyyy-MM-ddTHH:mm:ss.{DateTime.UtcNow.Millisecond:D3}Z"),
                                        conf = new TriggerDagConfigPayload
                                        {
                                            AreaId = bookingSchedules.AreaId,
                                            EslSerial = returnResult.EslSerial,
                                            FfcSerial = returnResult.FfcSerial
                                        }
                                    };
                                    var result3 = Utility.TriggerAirflowDAG(dagName3, triggerDagPayload3.Serialize());
                                    if (!result3.IsSuccessful)
                                    {
                                        Utility.WriteLogs($"Content: {result3.Message}", @"ErrorLogs\", $"TriggerDagCheckRoomAvailability-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
                                    }
                                }

                                // A link is created only when none exists for this room and
                                // location pair.
                                var checkLocationAreaLink = locationAreaLinkService
                                    .GetLocationAreaLink(s => s.AreaId == roomBookingObj.RoomId && s.LocationId == roomBookingObj.Locations);
                                if (checkLocationAreaLink.IsNullOrEmpty())
                                {
                                    var newLocationAreaLink = new LocationAreaLinks
                                    {
                                        AreaId = roomBookingObj.RoomId,
                                        LocationId = roomBookingObj.Locations
                                    };
                                    locationAreaLinkService
                                           .CreateLocationAreaLinks(newLocationAreaLink);
                                }
                                var newBookingScheduleVM = new BookingScheduleVM
                                {
                                    BookingScheduleId = bookingSchedules.Id.ToString(),
                                    IsOccupied = false
                                };
                                // The display id returned to the caller comes from this read-back,
                                // made after the link step.
                                var newReturnResult = GetRoomBookingDetails(newBookingScheduleVM, DecryptedAccessToken);

                                newServiceResponse = new BookingReturn
                                {
                                    BookingId = newReturnResult.BookingDisplayId,
                                    BookingTitle = bookingSchedules.BookingTitle,
                                    BookingDateTime = bookingSchedules.BookingStartDateTime,
                                    Duration = bookingSchedules.BookingDuration
                                };
                                // Success is set only here, after the save, the triggers and the
                                // link step have all run without throwing.
                                serviceResponse.IsSuccessful = true;
                                serviceResponse.Data = newServiceResponse;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // On exception the short message goes to ErrorMessage and the processed details to
                // Message, and both are written to a timestamped log file.
                serviceResponse.IsSuccessful = false;
                serviceResponse.ErrorMessage = ex.Message;
                serviceResponse.Message = Utility.ProcessExceptionDetails(ex);

                Utility.WriteLogs($"Error Message:{serviceResponse.ErrorMessage}\nContent: {serviceResponse.Message}", @"ErrorLogs\", $"BookingRoom-Not-Successful-{DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss")}.log", true);
            }
            // Holds the validation outcome, the success data, the exception details, or no fields
            // set by this method when the access or lookup checks fail.
            return serviceResponse;
        }
    }
}
