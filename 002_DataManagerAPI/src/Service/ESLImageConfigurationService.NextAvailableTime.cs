/*
 * Finds the earliest free slot in a room's schedule, starting from the opening time that
 * GetNextOperatingHours reports, and how long a booking there may last. GetNextAvailableTime walks
 * forward day by day through the room's weekly operating-hour windows, and within each window
 * through that date's bookings in start order, keeping a cursor that is pushed past each booking.
 * The first gap of at least one booking-granularity step is returned in a
 * RoomBookingValidationDetails, with its length rounded down to whole steps. An overnight window
 * from the previous weekday is treated as an extra early window on the current date. Failures are
 * caught and reported through the ResponseVM instead of being thrown.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using System;
using System.Globalization;
using System.Linq;

namespace DataManagerAPI.Service
{
    public partial class ESLImageConfigurationService : IESLImageConfigurationService
    {
        /// <summary>
        /// Returns a ResponseVM whose Data holds the slot start, the allowed duration in minutes,
        /// the room's current local time and the operating-hours value passed through from
        /// GetNextOperatingHours. All three date strings use the same "yyyy-MM-ddTHH:mm:ss" pattern
        /// for parsing and output.
        /// </summary>
        public ResponseVM GetNextAvailableTime(RoomBookingValidationObj roomBookingObj, AccessToken DecryptedAccessToken)
        {
            ResponseVM response = new ResponseVM();
            // Filled only when a slot is found or the search runs out of days; every success path
            // sets all four of its fields before returning.
            var cutOff = new RoomBookingValidationDetails();
            try
            {
                // Supplies the search start, the fallback duration, the room's current local time
                // and the weekly windows; a null result is turned into an exception below so it
                // reaches the catch block.
                var getNextOperatingHours = GetNextOperatingHours(roomBookingObj, DecryptedAccessToken, true);
                if (getNextOperatingHours != null)
                {
                    var OperatingHours = getNextOperatingHours.OperatingHoursList;
                    // ParseExact throws if the returned string does not match the pattern exactly,
                    // and the catch block turns that into a failed response.
                    var loopDateTime = DateTime.ParseExact(getNextOperatingHours.NextOperatingHours, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                    // Kept as the fallback duration; it is overwritten after each booking scan and
                    // returned only when the loop ends without finding a slot.
                    var MaxDuration = getNextOperatingHours.MaxDuration;
                    var currentDateTime = DateTime.ParseExact(getNextOperatingHours.DateTimeNow, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                    // This holds the OperatingHours value from GetNextOperatingHours, copied
                    // unchanged into every result.
                    var timezone = getNextOperatingHours.OperatingHours;

                    var allBookings = GetRoomBookingDetailByAreaId(roomBookingObj.RoomId, DecryptedAccessToken);
                    var calendarBooking = allBookings;
                    // Granularity is both the shortest acceptable gap and the step that durations
                    // are rounded down to.
                    var bookingGranularity = _retailCamControlPanelContext.AreaSpaceConfigurations.Where(w => w.CompanyId == DecryptedAccessToken.CompanyID
                                    && w.AreaId == roomBookingObj.RoomId).Select(s => s.BookingTimeGranularity).FirstOrDefault();
                    // A zero granularity falls back to 30 minutes, which also keeps the divisions
                    // below from dividing by zero.
                    bookingGranularity = bookingGranularity == 0 ? 30 : bookingGranularity;

                    // dateLoop is the calendar date being searched and moves a day at a time;
                    // latestdate is the cursor, the earliest moment not yet known to be taken.
                    var dateLoop = loopDateTime;
                    var latestdate = loopDateTime;
                    // Shared across bookings and windows; after a booking scan its last value sets
                    // MaxDuration for the fallback result.
                    long diffMinutes = 0;

                    // Days follow DayOfWeek numbering, Sunday 0 to Saturday 6; the loop normally
                    // ends after Saturday, but the Saturday reset below lets the search continue
                    // into the next week.
                    int dayToLoop = (int)loopDateTime.DayOfWeek;
                    while (dayToLoop <= 6)
                    {
                        // On the room's current date, bookings already finished by the cursor are
                        // dropped so only ones still ahead count; on later dates every booking
                        // starting that day is kept. Both lists are ordered by start so the cursor
                        // only moves forward.
                        calendarBooking = dateLoop.Date == DateTime.ParseExact(getNextOperatingHours.DateTimeNow, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture).Date ?
                                    allBookings.Where(w => w.ScheduledStartDateTimeLocal.Date == dateLoop.Date && w.ScheduledEndDateTimeLocal > latestdate).ToList().OrderBy(o => o.ScheduledStartDateTimeLocal).ToList() :
                                    allBookings.Where(w => w.ScheduledStartDateTimeLocal.Date == dateLoop.Date).OrderBy(o => o.ScheduledStartDateTimeLocal).ToList();

                        // A day can have several windows, each scanned in turn; a day with none
                        // advances the date at the end of the loop body.
                        var operatingHoursFiltered = OperatingHours.Where(w => w.DayOfWeek == dayToLoop).ToList();


                        //Overnight Operating Hour
                        var previousDayofWeek = dayToLoop == 0 ? 6 : dayToLoop - 1;
                        // The last window of the previous weekday decides whether an overnight
                        // shift spills into the early hours of this date.
                        var prevOperatingHours = OperatingHours.Where(w => w.DayOfWeek == previousDayofWeek).LastOrDefault();

                        foreach (var operatingHour in operatingHoursFiltered)
                        {


                            // With an overnight previous window this is when that spill-over ends
                            // on this date; otherwise it is just the current window's end and the
                            // early-window checks below never apply.
                            var prevDayEndTime = prevOperatingHours?.IsOvernight == true ? dateLoop.Date.Add(new TimeSpan(prevOperatingHours.EndTime.Hour, prevOperatingHours.EndTime.Minute, prevOperatingHours.EndTime.Second)) : dateLoop.Date.Add(new TimeSpan(operatingHour.EndTime.Hour, operatingHour.EndTime.Minute, operatingHour.EndTime.Second));
                            // Named endTime but holds the current window's start on this date; the
                            // cursor must be at or after it for a slot in the main window to
                            // count.
                            var endTime = dateLoop.Date.Add(new TimeSpan(operatingHour.StartTime.Hour, operatingHour.StartTime.Minute, operatingHour.StartTime.Second));
                            // An overnight window is cut at 23:59:59 on this date; its remainder
                            // is picked up as the next weekday's early window.
                            var currentEndTime = operatingHour.IsOvernight == false ? dateLoop.Date.Add(new TimeSpan(operatingHour.EndTime.Hour, operatingHour.EndTime.Minute, operatingHour.EndTime.Second)) : dateLoop.Date.Add(new TimeSpan(23, 59, 59));
                            // The cursor keeps the original search start only while it still
                            // equals it; once it has moved it is reset to the start of each later
                            // window.
                            latestdate = latestdate == loopDateTime ? latestdate : dateLoop.Date.Add(new TimeSpan(operatingHour.StartTime.Hour, operatingHour.StartTime.Minute, operatingHour.StartTime.Second));

                            // With bookings, the gaps before, between and after them are checked;
                            // with none, the rest of the window is one gap.
                            if (calendarBooking.Count > 0)
                            {
                                int i = 0;
                                foreach (var booking in calendarBooking)
                                {
                                    // i tracks position so that the last booking triggers the
                                    // check of the gap up to the window's end.
                                    i++;
                                    // Gap from the cursor to this booking's start; negative when
                                    // the booking began before the cursor.
                                    diffMinutes = (long)(booking.ScheduledStartDateTimeLocal - latestdate).TotalMinutes;
                                    if (prevOperatingHours?.IsOvernight == true)
                                    {
                                        // A gap in the early window is measured up to that window's end only.
                                        if (latestdate < prevDayEndTime && booking.ScheduledStartDateTimeLocal > prevDayEndTime)
                                        {
                                            // Example: cursor 05:40, early window ending 06:00 and
                                            // next booking at 09:00 give 20 minutes here rather
                                            // than 200.
                                            diffMinutes = (long)(prevDayEndTime - latestdate).TotalMinutes;
                                            // When the early-window leftover is shorter than one
                                            // step, the cursor jumps to the main window's start
                                            // and the gap is measured from there to the booking
                                            // instead.
                                            if (diffMinutes < bookingGranularity && latestdate < endTime)
                                            {
                                                latestdate = endTime;
                                                diffMinutes = (long)(booking.ScheduledStartDateTimeLocal - latestdate).TotalMinutes;
                                            }
                                        }
                                        // A slot is accepted only if it starts before the booking,
                                        // is at least one step long and begins inside either the
                                        // early window or the main window.
                                        if (latestdate < booking.ScheduledStartDateTimeLocal && diffMinutes >= bookingGranularity && (latestdate < prevDayEndTime || (latestdate >= endTime && latestdate < currentEndTime)))
                                        {
                                            loopDateTime = latestdate;

                                            cutOff.NextOperatingHours = loopDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                            // Duration is rounded down to whole steps: a 95-minute
                                            // gap with 30-minute granularity gives (95 / 30) * 30
                                            // = 90.
                                            cutOff.MaxDuration = diffMinutes < bookingGranularity ? 0 : (int)(diffMinutes / bookingGranularity) * bookingGranularity;
                                            cutOff.DateTimeNow = currentDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                            cutOff.OperatingHours = timezone;
                                            response.Data = cutOff;
                                            response.IsSuccessful = true;
                                            return response;
                                        }
                                        else
                                        {
                                            // A gap that fails moves the cursor to this booking's
                                            // end, never backwards, so a booking lying inside an
                                            // earlier one does not pull the cursor back.
                                            latestdate = booking.ScheduledEndDateTimeLocal > latestdate ? booking.ScheduledEndDateTimeLocal : latestdate;


                                            if (i == calendarBooking.Count)
                                            {
                                                // After the last booking the remaining gap runs to
                                                // the window's end.
                                                diffMinutes = (long)(currentEndTime - latestdate).TotalMinutes;
                                                if (diffMinutes >= bookingGranularity && (latestdate >= endTime && latestdate < currentEndTime))
                                                {
                                                    loopDateTime = latestdate;
                                                    cutOff.NextOperatingHours = loopDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                                    cutOff.MaxDuration = diffMinutes < bookingGranularity ? 0 : (int)(diffMinutes / bookingGranularity) * bookingGranularity;
                                                    cutOff.DateTimeNow = currentDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                                    cutOff.OperatingHours = timezone;
                                                    response.Data = cutOff;
                                                    response.IsSuccessful = true;
                                                    return response;
                                                }
                                                else
                                                {
                                                    // Setting -1 on Saturday makes the increment at the
                                                    // end of the day's loop land on Sunday, so the
                                                    // search wraps into the next week instead of
                                                    // stopping.
                                                    if (dayToLoop == 6)
                                                    {
                                                        dayToLoop = -1;
                                                    }
                                                    // The date moves only after the day's final window,
                                                    // so later windows of the same day are still
                                                    // searched on this date.
                                                    if (operatingHour == operatingHoursFiltered.Last())
                                                    {
                                                        dateLoop = dateLoop.AddDays(1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without an overnight spill-over only the main window
                                        // counts, so the cursor must lie between its start and its
                                        // end.
                                        if (latestdate < booking.ScheduledStartDateTimeLocal && diffMinutes >= bookingGranularity && (latestdate >= endTime && latestdate < currentEndTime))
                                        {
                                            loopDateTime = latestdate;

                                            cutOff.NextOperatingHours = loopDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                            cutOff.MaxDuration = diffMinutes < bookingGranularity ? 0 : (int)(diffMinutes / bookingGranularity) * bookingGranularity;
                                            cutOff.DateTimeNow = currentDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                            cutOff.OperatingHours = timezone;
                                            response.Data = cutOff;
                                            response.IsSuccessful = true;
                                            return response;
                                        }
                                        else
                                        {
                                            // Mirrors the overnight branch: the cursor moves to
                                            // the booking's end, never backwards, and the last
                                            // booking triggers the end-of-window check.
                                            latestdate = booking.ScheduledEndDateTimeLocal > latestdate ? booking.ScheduledEndDateTimeLocal : latestdate;


                                            if (i == calendarBooking.Count)
                                            {
                                                diffMinutes = (long)(currentEndTime - latestdate).TotalMinutes;
                                                if (diffMinutes >= bookingGranularity && (latestdate >= endTime && latestdate < currentEndTime))
                                                {
                                                    loopDateTime = latestdate;
                                                    cutOff.NextOperatingHours = loopDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                                    cutOff.MaxDuration = diffMinutes < bookingGranularity ? 0 : (int)(diffMinutes / bookingGranularity) * bookingGranularity;
                                                    cutOff.DateTimeNow = currentDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                                    cutOff.OperatingHours = timezone;
                                                    response.Data = cutOff;
                                                    response.IsSuccessful = true;
                                                    return response;
                                                }
                                                else
                                                {
                                                    if (dayToLoop == 6)
                                                    {
                                                        dayToLoop = -1;
                                                    }
                                                    if (operatingHour == operatingHoursFiltered.Last())
                                                    {
                                                        dateLoop = dateLoop.AddDays(1);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                // Records the last measured gap, rounded to whole steps, as the
                                // duration the fallback result uses if no slot is found.
                                MaxDuration = diffMinutes < bookingGranularity ? 0 : (int)(diffMinutes / bookingGranularity) * bookingGranularity;
                            }
                            else
                            {
                                // Example: a window ending 18:00 with the cursor at 17:10 gives 50
                                // minutes, which at 30-minute granularity becomes a 30-minute
                                // duration.
                                diffMinutes = (long)(currentEndTime - latestdate).TotalMinutes;
                                // A too-short gap moves on to the day's next window; in the day's
                                // last window the result is returned anyway, with a duration of 0.
                                if (diffMinutes < bookingGranularity && operatingHour != operatingHoursFiltered.Last())
                                {
                                    continue;
                                }
                                MaxDuration = diffMinutes < bookingGranularity ? 0 : (int)(diffMinutes / bookingGranularity) * bookingGranularity;
                                // The slot start is the cursor itself, either the original search
                                // start or the window's start.
                                cutOff.NextOperatingHours = latestdate.ToString("yyyy-MM-ddTHH:mm:ss");
                                cutOff.MaxDuration = MaxDuration;
                                cutOff.DateTimeNow = currentDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                cutOff.OperatingHours = timezone;
                                response.Data = cutOff;
                                response.IsSuccessful = true;
                                return response;
                            }
                        }
                        // A day without windows never reaches the last-window checks, so the date
                        // is advanced here to keep later weekdays matched to the right date.
                        if (operatingHoursFiltered.Count == 0)
                        {
                            dateLoop = dateLoop.AddDays(1);
                        }
                        // Moves to the next weekday; together with the date advances above this
                        // keeps dayToLoop and dateLoop in step.
                        dayToLoop++;

                    }

                    // Reached only when the days run out: the original search start and the last
                    // recorded duration are returned, still marked successful.
                    cutOff.NextOperatingHours = loopDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                    cutOff.MaxDuration = MaxDuration;
                    cutOff.DateTimeNow = currentDateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                    cutOff.OperatingHours = timezone;
                    response.Data = cutOff;
                    response.IsSuccessful = true;

                }
                else
                {
                    // Thrown here so the null case shares the catch block's error reporting.
                    throw new Exception("Unable to call getNextOperatingHours service.");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a parse error or the null case, leaves Data unset;
                // ErrorMessage gets the raw exception message and Message the output of
                // ProcessExceptionDetails.
                response.IsSuccessful = false;
                response.ErrorMessage = ex.Message;
                response.Message = Helpers.Utility.ProcessExceptionDetails(ex);
            }

            return response;
        }
    }
}
