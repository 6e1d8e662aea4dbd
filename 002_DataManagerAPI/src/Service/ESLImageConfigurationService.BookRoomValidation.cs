/*
 * Checks a proposed room booking against the room's weekly operating hours and its existing
 * bookings. GetNextOperatingHours reads the branch's local clock and the company's operating-hour
 * rows for the room. From these it works out whether the start falls inside today's hours, or
 * inside yesterday's overnight period that runs on into today, when the room next opens, a text of
 * the relevant hours, and the longest duration that fits, rounded down to the room's booking step.
 * BookRoomValidation calls it with the requested start and rejects starts before the branch's
 * local now. It then stops at the first existing booking that overlaps, trims the maximum duration
 * to the gap before the next booking, and picks a message for the first problem found. Both
 * methods read the step from AreaSpaceConfigurations and default it to 30 minutes. A failure in
 * GetNextOperatingHours returns null, which BookRoomValidation turns into an unsuccessful
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Itenso.TimePeriod;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Minio;
using Minio.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NodaTime;
using RestSharp;

namespace DataManagerAPI.Service
{
    public partial class ESLImageConfigurationService : IESLImageConfigurationService
    {
        /// <summary>
        /// When isDateTimeNow is true, the branch's current local time replaces the requested
        /// start. Any exception inside, including casts and lookups on empty lists, is caught and
        /// returns null instead of a result.
        /// </summary>
        public RoomBookingValidationDetails GetNextOperatingHours(RoomBookingValidationObj roomBookingObj, AccessToken DecryptedAccessToken, bool isDateTimeNow = false)
        {
            RoomBookingValidationDetails roomBookingValidationDetails = new RoomBookingValidationDetails();
            try
            {
                // The branch is matched on both the requested branch id and the server GUID from
                // the token, and its timezone drives every local time below.
                var branch = _retailCamControlPanelContext.AllServerBranches.Where(w => w.BranchId == roomBookingObj.BranchId && DecryptedAccessToken.ServerGUID == w.ServerGuid).FirstOrDefault();

                // A branch timezone that contains the text "tmz" is not passed on, and UTC is used
                // in its place.
                var localDateTimeNow = Utility.GetLocalDateTime(DateTime.UtcNow, !branch.Timezone.Contains("tmz") ? branch.Timezone : "UTC");
                var bookingStartDateTime = isDateTimeNow == false ? roomBookingObj.StartDateTime : Utility.GetLocalDateTime(DateTime.UtcNow, !branch.Timezone.Contains("tmz") ? branch.Timezone : "UTC");
                // The end is the start plus the requested minutes, so 23:00 with 120 minutes ends
                // at 01:00 the next day. The loop below compares the dates of start and end.
                var bookingEndDateTime = bookingStartDateTime.AddMinutes(roomBookingObj.BookingDuration);
                bool isoutOfOperatingHour = false;
                int maxDuration = 0;
                string operatingHourText = "";
                DateTime nextOperatingHour = bookingStartDateTime;
                bool isClosed = false;

                // Operating hours are fetched for the whole company. Data is cast to
                // IEnumerable<PulsarOperatingHour>, so any other payload throws, and that becomes
                // the null result.
                var getAllTenatWorkingHoursResult = dataRetrieverService.GetAreaOperatingHour(DecryptedAccessToken.CompanyID);

                List<PulsarOperatingHour> operatingHoursTemp = new List<PulsarOperatingHour>((IEnumerable<PulsarOperatingHour>)getAllTenatWorkingHoursResult.Data);

                // Rows are kept for this room, matched by TypeId, and day-off rows are dropped.
                // The result is returned in OperatingHoursList.
                var roomOperatingHour = operatingHoursTemp.Where(w => w.TypeId == roomBookingObj.RoomId && w.IsDayOff == false).ToList();
                // DayOfWeek uses .NET numbering, Sunday 0 through Saturday 6, so rows are compared
                // on that scale.
                var temp = roomOperatingHour.Where(w => w.DayOfWeek == (int)bookingStartDateTime.DayOfWeek).ToList();

                // The previous day wraps around the week: Sunday (0) gives Saturday (6), and
                // Wednesday (3) gives Tuesday (2).
                int yesterdayDayofWeek = ((int)bookingStartDateTime.DayOfWeek) == 0 ? 6 : (int)bookingStartDateTime.DayOfWeek - 1;

                // If yesterday has several rows, the last one is used. When it is overnight, its
                // end time is read as a time on today's date.
                var yesterdayOperatingHours = roomOperatingHour.Where(w => w.DayOfWeek == yesterdayDayofWeek).LastOrDefault();
                bool isLastOverNight = yesterdayOperatingHours != null ? yesterdayOperatingHours.IsOvernight : false;

                // FirstOrDefault yields 0 when the room has no configuration row, and the next
                // line maps that 0 to a 30-minute step.
                int granularity = _retailCamControlPanelContext.AreaSpaceConfigurations
                    .Where(w => w.CompanyId == DecryptedAccessToken.CompanyID && w.AreaId == roomBookingObj.RoomId)
                    .Select(s => s.BookingTimeGranularity).FirstOrDefault();
                granularity = granularity == 0 ? 30 : granularity;

                // These are the rows on later weekdays, kept in list order, and their first entry
                // is the next open day this week.
                var upcomingOperatingHours = roomOperatingHour.Where(w => w.DayOfWeek > (int)bookingStartDateTime.DayOfWeek).ToList();
                var nextBooking = new PulsarOperatingHour();
                // The room's first and last rows are read as the earliest and latest open days of
                // the week. A start on or after the last day wraps to the first row of next week,
                // and an earlier start takes the next later day. With no rows at all,
                // LastOrDefault is null and the method returns null.
                if ((int)bookingStartDateTime.DayOfWeek >= roomOperatingHour.LastOrDefault().DayOfWeek)
                {
                    nextBooking = roomOperatingHour.FirstOrDefault(); // Next week start day
                }
                else if ((int)bookingStartDateTime.DayOfWeek < roomOperatingHour.LastOrDefault().DayOfWeek)
                {
                    nextBooking = upcomingOperatingHours.FirstOrDefault();
                }
                // These are the days to add to the start date to reach the next open day. For
                // example, Friday (5) to Monday (1) is 7-5+1=3, Friday to Sunday (0) is 7-5=2, and
                // Monday to Wednesday is 3-1=2. When the next row has the same weekday as the
                // start, the result is 0, and a null next row also gives 0.
                double nextBookingDay = nextBooking != null ? nextBooking.DayOfWeek == 0 ? 7 - (int)bookingStartDateTime.DayOfWeek :
                    nextBooking.DayOfWeek < (int)bookingStartDateTime.DayOfWeek ? 7 - (int)bookingStartDateTime.DayOfWeek + nextBooking.DayOfWeek :
                    (nextBooking.DayOfWeek - (int)bookingStartDateTime.DayOfWeek) : 0;


                // This holds the minutes from the start to the closing time, and it feeds
                // maxDuration. It stays 0 when no branch below sets it, so the maximum duration is
                // then 0.
                long minutesLeftInADay = 0;
                if (temp.Count > 0)
                {
                    // Each of today's rows overwrites every result variable, so with several rows
                    // for one day the last row's outcome is the one returned.
                    foreach (var operatingHour in temp)
                    {
                        // The end date is used only in the hours text. For an overnight row it is
                        // pushed to the next day, and otherwise it falls back to the start date.
                        // Because bookingEndDateTime persists across iterations, an earlier row's
                        // change carries into the next one.
                        if (operatingHour.IsOvernight && bookingStartDateTime.Date == bookingEndDateTime.Date)
                            bookingEndDateTime = bookingEndDateTime.AddDays(1);
                        else if (bookingStartDateTime.Date != bookingEndDateTime.Date)
                            bookingEndDateTime = bookingStartDateTime;

                        // An overnight row is treated as closing at 23:59 for today's hour and
                        // minute comparisons.
                        int operatingHourEndTime_Hour = operatingHour != null ? operatingHour.IsOvernight == false ? operatingHour.EndTime.Hour : 23 : 0;
                        int operatingHourEndTime_Minute = operatingHour != null ? operatingHour.IsOvernight == false ? operatingHour.EndTime.Minute : 59 : 0;

                        // These are the minutes until today's closing time. A start of 14:10 with
                        // an 18:00 close gives 230. For an overnight row the count runs to
                        // 23:59:59, so a 22:00 start gives 119 after int truncation.
                        minutesLeftInADay = operatingHour.IsOvernight == false ? ((int)(bookingStartDateTime.Date
                            .Add(new TimeSpan(operatingHour.EndTime.Hour, operatingHour.EndTime.Minute, operatingHour.EndTime.Second)) - bookingStartDateTime).TotalMinutes) :
                            (int)(bookingStartDateTime.Date.Add(new TimeSpan(23, 59, 59)) - bookingStartDateTime).TotalMinutes;

                        // Yesterday's overnight period is still running this morning, so its end
                        // time is checked before today's own hours.
                        if (isLastOverNight)
                        {
                            // These are the minutes until the carry-over period ends. It ends at
                            // 02:00, a 01:15 start gives 45. A start after that end gives a
                            // negative value, which becomes a maximum of 0 unless it is replaced
                            // further down.
                            minutesLeftInADay = (int)(bookingStartDateTime.Date
                            .Add(new TimeSpan(yesterdayOperatingHours.EndTime.Hour, yesterdayOperatingHours.EndTime.Minute, yesterdayOperatingHours.EndTime.Second)) - bookingStartDateTime).TotalMinutes;
                            // The hour is compared first. A start in the same hour as the
                            // carry-over end falls through to the minute check further down.
                            if (bookingStartDateTime.Hour < yesterdayOperatingHours.EndTime.Hour)
                            {
                                isoutOfOperatingHour = false;
                                nextOperatingHour = bookingStartDateTime;
                            }
                            else if (bookingStartDateTime.Hour > yesterdayOperatingHours.EndTime.Hour)
                            {
                                // Once the carry-over has ended, a start before today's opening
                                // hour is out of hours, and the room next opens at today's start
                                // time.
                                if (bookingStartDateTime.Hour < operatingHour.StartTime.Hour)
                                {
                                    isoutOfOperatingHour = true;
                                    nextOperatingHour = bookingStartDateTime.Date.Add(new TimeSpan(operatingHour.StartTime.Hour, operatingHour.StartTime.Minute, operatingHour.StartTime.Second));
                                }
                                else if (bookingStartDateTime.Hour > operatingHourEndTime_Hour)
                                {
                                    // A start after today's closing hour moves to the next open
                                    // day, nextBookingDay days ahead, at that day's start time.
                                    isoutOfOperatingHour = true;
                                    nextOperatingHour = bookingStartDateTime.Date.AddDays(nextBookingDay).Add(new TimeSpan(nextBooking.StartTime.Hour, nextBooking.StartTime.Minute, nextBooking.StartTime.Second));
                                }
                                else
                                {
                                    // Inside today's own hours, the minutes left are recomputed
                                    // from today's row, which replaces the carry-over value set
                                    // above.
                                    minutesLeftInADay = operatingHour.IsOvernight == false ? ((int)(bookingStartDateTime.Date
                                    .Add(new TimeSpan(operatingHour.EndTime.Hour, operatingHour.EndTime.Minute, operatingHour.EndTime.Second)) - bookingStartDateTime).TotalMinutes) :
                                    (int)(bookingStartDateTime.Date.Add(new TimeSpan(23, 59, 59)) - bookingStartDateTime).TotalMinutes;

                                    // In the opening hour, the minutes decide the result. With an
                                    // opening at 09:30, a 09:10 start is out of hours and next
                                    // opens at 09:30, while 09:30 itself is inside.
                                    if (bookingStartDateTime.Hour == operatingHour.StartTime.Hour)
                                    {
                                        if (bookingStartDateTime.Minute < operatingHour.StartTime.Minute)
                                        {
                                            isoutOfOperatingHour = true;
                                            nextOperatingHour = bookingStartDateTime.Date.Add(new TimeSpan(operatingHour.StartTime.Hour, operatingHour.StartTime.Minute, operatingHour.StartTime.Second));
                                        }
                                        else
                                        {
                                            isoutOfOperatingHour = false;
                                            nextOperatingHour = bookingStartDateTime;
                                        }
                                    }
                                    else if (bookingStartDateTime.Hour == operatingHourEndTime_Hour)
                                    {
                                        // In the closing hour, the start must be strictly before
                                        // the closing minute. With a close at 18:30, 18:29 is
                                        // inside, and 18:30 moves to the next open day.
                                        if (bookingStartDateTime.Minute < operatingHourEndTime_Minute)
                                        {
                                            isoutOfOperatingHour = false;
                                            nextOperatingHour = bookingStartDateTime;
                                        }
                                        else
                                        {
                                            isoutOfOperatingHour = true;
                                            nextOperatingHour = bookingStartDateTime.Date.AddDays(nextBookingDay).Add(new TimeSpan(nextBooking.StartTime.Hour, nextBooking.StartTime.Minute, nextBooking.StartTime.Second));
                                        }
                                    }
                                    else
                                    {
                                        isoutOfOperatingHour = false;
                                        nextOperatingHour = bookingStartDateTime;
                                    }
                                }
                            }
                            else
                            {
                                // In the same hour as the carry-over end, a start before its end
                                // minute is still inside. Otherwise the room next opens at today's
                                // row start time.
                                if (bookingStartDateTime.Minute < yesterdayOperatingHours.EndTime.Minute)
                                {
                                    isoutOfOperatingHour = false;
                                    nextOperatingHour = bookingStartDateTime;
                                }
                                else
                                {
                                    isoutOfOperatingHour = true;
                                    nextOperatingHour = bookingStartDateTime.Date.Add(new TimeSpan(operatingHour.StartTime.Hour, operatingHour.StartTime.Minute, operatingHour.StartTime.Second));
                                }
                            }

                        }
                        else
                        {
                            if (bookingStartDateTime.Hour < operatingHour.StartTime.Hour) // Out of Operating Hour but same day
                            {
                                isoutOfOperatingHour = true;
                                nextOperatingHour = bookingStartDateTime.Date.Add(new TimeSpan(operatingHour.StartTime.Hour, operatingHour.StartTime.Minute, operatingHour.StartTime.Second));
                            }
                            else if (bookingStartDateTime.Hour > operatingHourEndTime_Hour)
                            {
                                isoutOfOperatingHour = true;
                                nextOperatingHour = bookingStartDateTime.Date.AddDays(nextBookingDay).Add(new TimeSpan(nextBooking.StartTime.Hour, nextBooking.StartTime.Minute, nextBooking.StartTime.Second));
                            }
                            else
                            {
                                if (bookingStartDateTime.Hour == operatingHour.StartTime.Hour)
                                {
                                    if (bookingStartDateTime.Minute < operatingHour.StartTime.Minute)
                                    {
                                        isoutOfOperatingHour = true;
                                        nextOperatingHour = bookingStartDateTime.Date.Add(new TimeSpan(operatingHour.StartTime.Hour, operatingHour.StartTime.Minute, operatingHour.StartTime.Second));
                                    }
                                    else
                                    {
                                        isoutOfOperatingHour = false;
                                        nextOperatingHour = bookingStartDateTime;
                                    }
                                }
                                else if (bookingStartDateTime.Hour == operatingHourEndTime_Hour)
                                {
                                    if (bookingStartDateTime.Minute < operatingHourEndTime_Minute)
                                    {
                                        isoutOfOperatingHour = false;
                                        nextOperatingHour = bookingStartDateTime;
                                    }
                                    else
                                    {
                                        isoutOfOperatingHour = true;
                                        nextOperatingHour = bookingStartDateTime.Date.AddDays(nextBookingDay).Add(new TimeSpan(nextBooking.StartTime.Hour, nextBooking.StartTime.Minute, nextBooking.StartTime.Second));
                                    }
                                }
                                else
                                {
                                    isoutOfOperatingHour = false;
                                    nextOperatingHour = bookingStartDateTime;
                                }
                            }
                        }
                        // The text joins today's date at the row's start time with the adjusted
                        // end date at the row's end time. The DateTime values are turned into text
                        // by string concatenation, so they take the current culture's default
                        // format.
                        operatingHourText = (bookingStartDateTime.Date.Add(new TimeSpan(operatingHour.StartTime.Hour, operatingHour.StartTime.Minute, operatingHour.StartTime.Second)) +
                            " - " + bookingEndDateTime.Date.Add(new TimeSpan(operatingHour.EndTime.Hour, operatingHour.EndTime.Minute, operatingHour.EndTime.Second)));
                    }
                }
                else
                {
                    // There are no rows for today, so only yesterday's overnight carry-over can
                    // make the start valid.
                    if (isLastOverNight)
                    {
                        // This uses the same carry-over count as in the loop above: the minutes
                        // from the start until yesterday's overnight period ends this morning.
                        minutesLeftInADay = (int)(bookingStartDateTime.Date
                            .Add(new TimeSpan(yesterdayOperatingHours.EndTime.Hour, yesterdayOperatingHours.EndTime.Minute, yesterdayOperatingHours.EndTime.Second)) - bookingStartDateTime).TotalMinutes;

                        if (bookingStartDateTime.Hour < yesterdayOperatingHours.EndTime.Hour)
                        {
                            isoutOfOperatingHour = false;
                            nextOperatingHour = bookingStartDateTime;
                        }
                        else if (bookingStartDateTime.Hour > yesterdayOperatingHours.EndTime.Hour)
                        {
                            // The carry-over has ended and today has no hours, so the room counts
                            // as closed. The text shows the next open day's hours, and its end
                            // date moves one more day when that row is overnight.
                            isoutOfOperatingHour = true;
                            nextOperatingHour = bookingStartDateTime.Date.AddDays(nextBookingDay).Add(new TimeSpan(nextBooking.StartTime.Hour, nextBooking.StartTime.Minute, nextBooking.StartTime.Second));
                            var endDate = nextBooking.IsOvernight ? bookingStartDateTime.AddDays(1) : bookingStartDateTime;
                            isClosed = true;
                            operatingHourText = (bookingStartDateTime.Date.AddDays(nextBookingDay)
                               .Add(new TimeSpan(nextBooking.StartTime.Hour, nextBooking.StartTime.Minute, nextBooking.StartTime.Second)) +
                               " - " + endDate.Date.AddDays(nextBookingDay).Add(new TimeSpan(nextBooking.EndTime.Hour, nextBooking.EndTime.Minute, nextBooking.EndTime.Second)));
                        }
                        else
                        {
                            if (bookingStartDateTime.Minute < yesterdayOperatingHours.EndTime.Minute)
                            {

                                isoutOfOperatingHour = false;
                                nextOperatingHour = bookingStartDateTime;
                            }
                            else
                            {
                                isoutOfOperatingHour = true;
                                nextOperatingHour = bookingStartDateTime.Date.AddDays(nextBookingDay).Add(new TimeSpan(nextBooking.StartTime.Hour, nextBooking.StartTime.Minute, nextBooking.StartTime.Second));
                            }
                        }
                    }
                    else
                    {
                        // There are no hours today and no carry-over. IsClosed is set only here
                        // and in the carry-over branch above, so a day with rows never reports
                        // closed.
                        isoutOfOperatingHour = true;
                        nextOperatingHour = bookingStartDateTime.Date.AddDays(nextBookingDay).Add(new TimeSpan(nextBooking.StartTime.Hour, nextBooking.StartTime.Minute, nextBooking.StartTime.Second));
                        var endDate = nextBooking.IsOvernight ? bookingStartDateTime.AddDays(1) : bookingStartDateTime;
                        isClosed = true;
                        operatingHourText = (bookingStartDateTime.Date.AddDays(nextBookingDay)
                            .Add(new TimeSpan(nextBooking.StartTime.Hour, nextBooking.StartTime.Minute, nextBooking.StartTime.Second)) +
                            " - " + endDate.Date.AddDays(nextBookingDay).Add(new TimeSpan(nextBooking.EndTime.Hour, nextBooking.EndTime.Minute, nextBooking.EndTime.Second)));
                    }

                }
                // The minutes left are rounded down to whole steps. For example, 230 minutes with
                // a 30-minute step gives 7×30=210, while 20 minutes or any negative value gives 0.
                maxDuration = minutesLeftInADay < granularity ? 0 : ((int)(minutesLeftInADay / granularity)) * granularity;
                roomBookingValidationDetails.OperatingHoursList = roomOperatingHour;
                roomBookingValidationDetails.OutOfOperatingHours = isoutOfOperatingHour;
                // This fixed pattern is the one BookRoomValidation parses back with the invariant
                // culture, so the two must stay the same.
                roomBookingValidationDetails.NextOperatingHours = nextOperatingHour.ToString("yyyy-MM-ddTHH:mm:ss");
                roomBookingValidationDetails.OperatingHours = operatingHourText;
                roomBookingValidationDetails.IsClosed = isClosed;
                roomBookingValidationDetails.MaxDuration = maxDuration;
                roomBookingValidationDetails.DateTimeNow = localDateTimeNow.ToString("yyyy-MM-ddTHH:mm:ss");

            }
            catch (Exception e)
            {
                // The exception detail is dropped here. The caller sees only null and raises its
                // own error.
                roomBookingValidationDetails = null;
            }

            return roomBookingValidationDetails;
        }

        /// <summary>
        /// The outcome of the validation is reported through ErrorMessage. IsSuccessful stays true
        /// for a start in the past, an overlap, out-of-hours or too long, and becomes false only
        /// when an exception is thrown.
        /// </summary>
        public ResponseVM BookRoomValidation(RoomBookingValidationObj roomBookingObj, AccessToken DecryptedAccessToken)
        {
            ResponseVM responseVM = new ResponseVM();
            RoomBookingValidationDetails roomBookingValidationDetails = new RoomBookingValidationDetails();
            try
            {
                string localDateTimeNow = "";

                // The start is moved one minute later and the end one minute earlier before the
                // overlap test, so a booking that only touches another at either end is not
                // counted as overlapping.
                var bookingStartDateTime = roomBookingObj.StartDateTime.AddMinutes(1);
                // A booking at 10:00 for 60 minutes is tested as 10:01–10:59, so an existing
                // 09:00–10:00 or 11:00–12:00 booking passes.
                var bookingEndDateTime = roomBookingObj.StartDateTime.AddMinutes(roomBookingObj.BookingDuration - 1);
                bool isoutOfOperatingHour = false;
                bool isOverlapBooking = false;
                int maxDuration = 0;
                string overlapBookingTime = "";
                string operatingHour = "";
                string nextOperatingHours = "";
                bool isClosed = false;

                // This repeats the step lookup from GetNextOperatingHours, with the same default
                // of 30 when no step is set, for the gap calculation below.
                int granularity = _retailCamControlPanelContext.AreaSpaceConfigurations
                    .Where(w => w.CompanyId == DecryptedAccessToken.CompanyID && w.AreaId == roomBookingObj.RoomId)
                    .Select(s => s.BookingTimeGranularity).FirstOrDefault();
                granularity = granularity == 0 ? 30 : granularity;

                // Passing no flag keeps isDateTimeNow false, so operating hours are judged at the
                // requested start and not at the current time.
                var bookingData = GetNextOperatingHours(roomBookingObj, DecryptedAccessToken);
                if (bookingData != null)
                {
                    // The shifted start is compared, so a requested start up to one minute before
                    // the branch's local now still passes. A rejection sets no Data, but keeps
                    // IsSuccessful true.
                    if (bookingStartDateTime < DateTime.ParseExact(bookingData.DateTimeNow, "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))
                    {
                        responseVM.Data = null;
                        responseVM.IsSuccessful = true;
                        responseVM.ErrorMessage = "The selected booking time is not available.";
                    }
                    else
                    {
                        localDateTimeNow = bookingData.DateTimeNow;
                        isoutOfOperatingHour = bookingData.OutOfOperatingHours;
                        operatingHour = bookingData.OperatingHours;
                        nextOperatingHours = bookingData.NextOperatingHours;
                        isClosed = bookingData.IsClosed;
                        // Out of hours forces the maximum to 0, whatever GetNextOperatingHours
                        // computed.
                        maxDuration = isoutOfOperatingHour == true ? 0 : bookingData.MaxDuration;

                        // Existing bookings are ordered by local start, so the loop reports the
                        // earliest overlapping booking, and the FirstOrDefault below finds the
                        // nearest later one.
                        var rebookResultData = GetRoomBookingDetailByAreaId(roomBookingObj.RoomId, DecryptedAccessToken).OrderBy(x => x.ScheduledStartDateTimeLocal);

                        foreach (var item in rebookResultData)
                        {
                            var existingStartDateTime = item.ScheduledStartDateTimeLocal;
                            var existingEndDateTime = item.ScheduledEndDateTimeLocal;

                            TimeRange time1 = new TimeRange(existingStartDateTime, existingEndDateTime);
                            TimeRange time2 = new TimeRange(bookingStartDateTime, bookingEndDateTime);

                            // The first overlap fills the details with the operating-hours results
                            // and the overlapping booking's times, then returns at once.
                            if (time1.OverlapsWith(time2))
                            {
                                time1.ExpandTo(time2);
                                overlapBookingTime = existingStartDateTime.ToString() + " - " + existingEndDateTime.ToString();
                                isOverlapBooking = true;

                                roomBookingValidationDetails.OutOfOperatingHours = isoutOfOperatingHour;
                                roomBookingValidationDetails.OperatingHours = operatingHour;
                                roomBookingValidationDetails.OverlapBookingTime = overlapBookingTime;
                                roomBookingValidationDetails.MaxDuration = maxDuration;
                                roomBookingValidationDetails.NextOperatingHours = nextOperatingHours;
                                roomBookingValidationDetails.DateTimeNow = localDateTimeNow;
                                roomBookingValidationDetails.IsClosed = isClosed;
                                responseVM.Data = roomBookingValidationDetails;
                                responseVM.IsSuccessful = true;
                                responseVM.ErrorMessage = "The selected booking time is overlap with other Booking Time. Overlap Booking Time: " + overlapBookingTime;

                                return responseVM;
                            }
                        }
                        // The nearest booking starting at or after this start limits the max
                        // duration to the gap before it, rounded down to whole steps. Example: a
                        // gap of 75 minutes with a 30-minute step gives 60. The smaller of this
                        // value and the operating-hours limit is kept.
                        var latestBooking = rebookResultData.Where(x => x.ScheduledStartDateTimeLocal >= bookingStartDateTime).FirstOrDefault();
                        if (latestBooking != null)
                        {
                            // The gap is measured from the unshifted requested start, not from the
                            // one-minute-later value used in the filter.
                            var maxMinutesDuration = latestBooking.ScheduledStartDateTimeLocal - roomBookingObj.StartDateTime;
                            int minutesDurationBooking = (int)maxMinutesDuration.TotalMinutes;
                            maxDuration = Math.Min(maxDuration, minutesDurationBooking < granularity ? 0 : ((int)(minutesDurationBooking / granularity)) * granularity);
                        }

                        roomBookingValidationDetails.OutOfOperatingHours = isoutOfOperatingHour;
                        roomBookingValidationDetails.OperatingHours = operatingHour;
                        roomBookingValidationDetails.OverlapBookingTime = overlapBookingTime;
                        roomBookingValidationDetails.MaxDuration = maxDuration;
                        roomBookingValidationDetails.NextOperatingHours = nextOperatingHours;
                        roomBookingValidationDetails.DateTimeNow = localDateTimeNow;
                        roomBookingValidationDetails.IsClosed = isClosed;
                        responseVM.Data = roomBookingValidationDetails;
                        responseVM.IsSuccessful = true;

                        if (isOverlapBooking)
                            responseVM.ErrorMessage = "The selected booking time is overlap with other Booking Time. Overlap Booking Time: " + overlapBookingTime;
                        else if (isoutOfOperatingHour)
                        {
                            // A closed day names the next opening in its message, while a start
                            // outside today's hours names the hours it falls outside.
                            if (isClosed)
                                responseVM.ErrorMessage = "The selected booking time is out of operating hours. Next Operating Hour: " + operatingHour;
                            else
                                responseVM.ErrorMessage = "The selected booking time is out of operating hours. Operating Hour: " + operatingHour;
                        }
                        else if (roomBookingObj.BookingDuration > maxDuration)
                        {
                            responseVM.ErrorMessage = "The selected booking time is out of operating hours. Operating Hour: " + operatingHour;
                        }
                    }
                }
                else
                {
                    // A null result from GetNextOperatingHours is turned into an exception so that
                    // it reaches the catch below.
                    throw new Exception("Unable to call getNextOperatingHours service.");
                }

            }
            catch (Exception e)
            {
                // Only this path sets IsSuccessful to false. It puts the exception message in
                // ErrorMessage and the processed details in Message.
                responseVM.IsSuccessful = false;
                responseVM.ErrorMessage = e.Message;
                responseVM.Message = Utility.ProcessExceptionDetails(e);
            }

            return responseVM;
        }
    }
}
