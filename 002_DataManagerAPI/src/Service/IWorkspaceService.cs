using AutoMapper;
using AutoMapper.Internal;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Services;
using DataManagerAPI.ViewModels;
using Microsoft.EntityFrameworkCore.Query.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Contract for workspace bookings, covering their attendees and guests. Its token-first
    /// parameter order is the reverse of the ESL booking service's, so check argument order when
    /// moving callers between them.
    /// </summary>
    public interface IWorkspaceService
    {
        /// <summary>
        /// User Create Room Booking
        /// </summary>
        /// <param name="DecryptedAccessToken"></param>
        /// <param name="roomBookingObj"></param>
        /// <returns></returns>
        BookingReturn CreateWorkspace(AccessToken DecryptedAccessToken, RoomBookingObj roomBookingObj);

        /// <summary>
        /// User Update Room Booking
        /// </summary>
        /// <param name="DecryptedAccessToken"></param>
        /// <param name="bookingScheduleObj"></param>
        /// <returns></returns>
        ApiResponse UpdateWorkspace(AccessToken DecryptedAccessToken, BookingScheduleObj bookingScheduleObj);

        /// <summary>
        /// Get Room Booking Detial
        /// </summary>
        /// <param name="bookingScheduleObj"></param>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        ReturnRoomBookingObj GetRoomBookingDetails(AccessToken DecryptedAccessToken, BookingScheduleVM bookingScheduleObj);

        /// <summary>
        /// Get all the attendee including the employee profile for a specific booking in particularly for a room 
        /// </summary>
        /// <param name="BookingId"></param>
        /// <returns></returns>
        List<WorkspaceAttendeeVM> GetWorkspaceAttendeeListByBookingId(AccessToken DecryptedAccessToken, Guid BookingId = new Guid(), bool OnlySelectedAttendee = true);
        

        /// <summary>
        /// Get Room Booking Detial By AreaId
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        List<ReturnRoomBookingObj> GetRoomBookingDetailByAreaId(AccessToken DecryptedAccessToken, long areaId);

        /// <summary>
        /// Get the attendees who attending particular booking
        /// </summary>
        /// <param name="BookingId"></param>
        /// <returns></returns>
        List<WorkspaceAttendees> GetWorkspaceAttendeeByBookingId(Guid BookingId);

        /// <summary>
        /// Create or update the workspace attendees of a booking
        /// </summary>
        /// <param name="BookingId"></param>
        /// <param name="workspaceAttendeesList"></param>
        /// <returns></returns>
        bool CreateOrUpdateWorkspaceAttendee(Guid BookingId, List<WorkspaceAttendeeVM> workspaceAttendeesList);

        /// <summary>
        /// Create Workspace Guest for a booking schedule
        /// </summary>
        /// <param name="workspaceGuest"></param>
        /// <returns></returns>
        ResponseVM CreateWorkspaceGuest(AccessToken DecryptedAccessToken, WorkspaceGuests workspaceGuest);
        
        /// <summary>
        /// Retrieve Area inside branch id
        /// </summary>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        AvailableRoom GetRoom(AccessToken DecryptedAccessToken, long getSpecificRoomId = 0);

        /// <summary>
        /// The Configured Spaces to book from
        /// </summary>
        /// <param name="DecryptedAccessToken"></param>
        /// <returns></returns>
        ConfiguredSpaceBooking GetConfiguredSpaceBookingList(AccessToken DecryptedAccessToken, long AreaId = 0);
        

        /// <summary>
        /// Change BookingSchedules to ReturnRoomBookingObj
        /// </summary>
        /// <param name="DecryptedAccessToken"></param>
        /// <param name="bookingSchedules"></param>
        /// <returns></returns>
        ReturnRoomBookingObj ConvertBookingScheduleToReturnRoomBookingObj(AccessToken DecryptedAccessToken, BookingSchedules bookingSchedules);
    }
}
