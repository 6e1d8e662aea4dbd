using AutoMapper;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Services;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Contract for the ESL image and space booking flows: saving area space configurations,
    /// linking ESLs to area spaces, and creating, reading and deleting booking schedules. Every
    /// member takes the caller's decrypted access token, and implementations scope their work to
    /// it. BookRoom and BookingRoom take the same RoomBookingObj and differ only in what they
    /// return: BookRoom returns a BookingReturn and BookingRoom returns a ResponseVM.
    /// GetConfiguredSpaceBookingList, GetOngoingBookingSchedules and GetUpcomingBookingSchedules
    /// take an optional AreaId that defaults to 0 when the caller supplies none. DeleteRoomBooking
    /// takes the schedule id as a string, not a Guid, so callers pass it in its text form.
    /// </summary>
    public partial interface IESLImageConfigurationService
    {
        /// <summary>
        /// User Save Area Space Configuration
        /// </summary>
        /// <param name="areaSpaceConfigObj"></param>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        ApiResponse SaveAreaSpaceConfiguration(SaveObj areaSpaceConfigObj, AccessToken DecryptedAccessToken);

        /// <summary>
        /// Save Esl Area Space Links
        /// </summary>
        /// <param name="linkageObj"></param>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        ApiResponse SaveEslAreaSpaceLink(List<EslAreaSpaceLinks> linkageObj, AccessToken DecryptedAccessToken);

        /// <summary>
        /// Save Booking Schedule
        /// </summary>
        /// <param name="bookingScheduleObj"></param>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        ApiResponse SaveBookingSchedule(BookingScheduleObj bookingScheduleObj, AccessToken DecryptedAccessToken);

        /// <summary>
        /// Get Room Booking Detial
        /// </summary>
        /// <param name="bookingScheduleObj"></param>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        ReturnRoomBookingObj GetRoomBookingDetails(BookingScheduleVM bookingScheduleObj, AccessToken DecryptedAccessToken);

        /// <summary>
        /// Get Room Booking Detial By AreaId
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        List<ReturnRoomBookingObj> GetRoomBookingDetailByAreaId(long areaId, AccessToken DecryptedAccessToken);

        /// <summary>
        /// Retrieve Area inside branch id
        /// </summary>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        AvailableRoom GetRoom(AccessToken DecryptedAccessToken);

        /// <summary>
        /// Book Room
        /// </summary>
        /// <param name="roomBookingObj"></param>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        BookingReturn BookRoom(RoomBookingObj roomBookingObj, AccessToken DecryptedAccessToken);

        /// <summary>
        /// Book Room
        /// </summary>
        /// <param name="roomBookingObj"></param>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        ResponseVM BookingRoom(RoomBookingObj roomBookingObj, AccessToken DecryptedAccessToken);


        /// <summary>
        /// The Configured Spaces to book from
        /// </summary>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        ConfiguredSpaceBooking GetConfiguredSpaceBookingList(AccessToken DecryptedAccessToken, long AreaId = 0);

        /// <summary>
        /// Get Ongoing Booking Schedules
        /// </summary>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        List<ReturnRoomBookingObj> GetOngoingBookingSchedules(AccessToken DecryptedAccessToken, long AreaId = 0);

        /// <summary>
        /// Get Upcoming Booking Schedules
        /// </summary>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        List<ReturnRoomBookingObj> GetUpcomingBookingSchedules(AccessToken DecryptedAccessToken, long AreaId = 0);

        /// <summary>
        /// Delete Room Booking
        /// </summary>
        /// <returns></returns>
        bool DeleteRoomBooking(string BookingScheduleId, AccessToken DecryptedAccessToken);
    }
}
