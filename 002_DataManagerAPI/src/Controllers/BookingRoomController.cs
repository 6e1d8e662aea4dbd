/*
 * Exposes HTTP endpoints for configuring areas and spaces, linking electronic shelf labels to
 * areas, managing booking schedules, rooms and locations. Every action except BookRoomConfigModule
 * reads the "AToken" request header and passes it through Utility.DecryptHexAccessToken. Most of
 * them stop early when that yields null, and then pass the bound input and the decrypted token to
 * ESLImageConfigurationService; one deletion goes to ElectronicShelfLabelService instead. Results
 * come back either as an ApiResponse carrying a status code plus Message or Error, or as a bare
 * view model, bool or string. Each action catches its own exceptions, so failures surface as
 * values in the body rather than as unhandled errors.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Authorization;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    /// <summary>
    /// Routes take the form "BookingRoom/{action}", for example POST
    /// BookingRoom/SaveAreaSpaceConfiguration. With ApiController, complex parameters bind from the
    /// body, while simple ones such as eslId or getSpecificRoomId bind from the query string.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class BookingRoomController : ControllerBase
    {
        private readonly ESLImageConfigurationService eslImageConfigurationService;
        private readonly ElectronicShelfLabelService electronicShelfLabelService;
        /// <summary>
        /// The injected context is handed only to ESLImageConfigurationService;
        /// ElectronicShelfLabelService is built without it. Both services are created anew for each
        /// controller instance.
        /// </summary>
        public BookingRoomController(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            eslImageConfigurationService = new ESLImageConfigurationService(retailCamControlPanelContext);
            electronicShelfLabelService = new ElectronicShelfLabelService();
        }

        [HttpPost]
        public ApiResponse SaveAreaSpaceConfiguration(SaveObj areaSpaceConfigObj)
        {
            var apiResponse = new ApiResponse();

            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));

                // With ASP.NET Core's default formatters, a null return from an object-returning
                // action is sent as an empty 204 response rather than as an ApiResponse.
                if (DecryptedAccessToken == null)
                    return null;

                // The cast to object selects the IsNullOrEmpty extension for object. When it
                // reports true, the service is skipped and the default ApiResponse built above is
                // returned unchanged.
                if (!(areaSpaceConfigObj as object).IsNullOrEmpty())
                {
                    apiResponse = eslImageConfigurationService.SaveAreaSpaceConfiguration(areaSpaceConfigObj, DecryptedAccessToken);
                }
            }
            catch (Exception ex)
            {
                // The Status set here lives only inside the returned body. The HTTP status line is
                // not changed, and Message receives the full exception text including the stack
                // trace.
                apiResponse.Status = (int)HttpStatusCode.InternalServerError;
                apiResponse.Message = ex.ToString();
            }
            return apiResponse;
        }

        [HttpPost]
        public ApiResponse DeleteAreaSpaceConfiguration(DeleteObj deleteObj)
        {
            // deleteObj is read before the try block, so an exception thrown on this line is not
            // converted into a 500 ApiResponse by the catch below.
            var areaId = deleteObj.AreaId;
            var apiResponse = new ApiResponse();

            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));

                if (DecryptedAccessToken == null)
                    return null;

                // An AreaId of 0, which is default(long), skips the service call and returns the
                // untouched ApiResponse.
                if (areaId != default(long))
                {
                    apiResponse = eslImageConfigurationService.DeleteAreaSpaceConfiguration(areaId, DecryptedAccessToken);
                }
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)HttpStatusCode.InternalServerError;
                apiResponse.Message = ex.ToString();
            }
            return apiResponse;
        }

        [HttpPost]
        public ApiResponse SaveEslAreaSpaceLink(List<EslAreaSpaceLinks> eslAreaSpaceLink)
        {
            var apiResponse = new ApiResponse();
            try
            {
                var DecryptedAccessToken = Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], "");
                if (DecryptedAccessToken == null)
                    return null;

                if (!(eslAreaSpaceLink as object).IsNullOrEmpty())
                {
                    apiResponse = eslImageConfigurationService.SaveEslAreaSpaceLink(eslAreaSpaceLink, DecryptedAccessToken);
                }
            }
            catch (Exception ex)
            {

                // Unlike the other ApiResponse actions, this catch sets only Message. Status keeps
                // whatever value ApiResponse is constructed with.
                apiResponse.Message = ex.ToString();
            }

            return apiResponse;
        }

        [HttpPost]
        public ApiResponse DeleteEslAreaSpaceLink(string eslId)
        {
            var apiResponse = new ApiResponse();
            try
            {
                var decryptedAccessToken = Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], "");
                // This action answers a null token with a 403 "Not allowed" body instead of
                // returning null.
                if (decryptedAccessToken == null)
                {
                    apiResponse.Status = (int)HttpStatusCode.Forbidden;
                    apiResponse.Error = "Not allowed";
                    return apiResponse;
                }
                // No token is passed on, and eslId is forwarded without a check. A successful
                // result leaves apiResponse at its constructed defaults.
                var response = electronicShelfLabelService.DeleteEslAreaSpaceLink(eslId);
                if (!response.IsSuccessful)
                {
                    apiResponse.Status = (int)HttpStatusCode.BadRequest;
                    apiResponse.Error = response.ErrorMessage;
                }
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)HttpStatusCode.InternalServerError;
                // Error is filled through the GetExceptionDetails helper, whereas the earlier
                // actions put ex.ToString() in Message.
                apiResponse.Error = ex.GetExceptionDetails();
            }

            return apiResponse;
        }



        [HttpPost]
        public ApiResponse SaveBookingSchedule(BookingScheduleObj bookingScheduleObj)
        {
            var apiResponse = new ApiResponse();
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));

                if (DecryptedAccessToken == null)
                    return null;

                // There is no empty-body check here, so whatever the model binder produced, null
                // included, is passed to the service.
                apiResponse = eslImageConfigurationService.SaveBookingSchedule(bookingScheduleObj, DecryptedAccessToken);

            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)HttpStatusCode.InternalServerError;
                apiResponse.Error = ex.GetExceptionDetails();
            }
            return apiResponse;

        }

        [HttpGet]
        public ConfiguredSpaceBooking GetConfiguredSpaceBookingList(long AreaId = 0)
        {
            // If the service throws, the empty catch below means this freshly constructed, empty
            // view model is returned.
            var configuredSpaceBookingVM = new ConfiguredSpaceBooking();
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));
                // There is no null-token check in this action, so a null token is forwarded as is.
                // An omitted AreaId query value arrives as 0, and what 0 means is decided by the
                // service.
                configuredSpaceBookingVM = eslImageConfigurationService.GetConfiguredSpaceBookingList(DecryptedAccessToken, AreaId);

            }
            catch (Exception ex)
            {

            }
            return configuredSpaceBookingVM;
        }

        [HttpGet]
        public List<ReturnRoomBookingObj> GetOngoingBookingSchedules(long AreaId = 0)
        {
            var bookingRoomVM = new List<ReturnRoomBookingObj>();
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));
                // Same pattern as above: no token check, AreaId defaults to 0, and any exception
                // yields the empty list created above.
                bookingRoomVM = eslImageConfigurationService.GetOngoingBookingSchedules(DecryptedAccessToken, AreaId);

            }
            catch (Exception ex)
            {

            }
            return bookingRoomVM;
        }

        [HttpGet]
        public List<ReturnRoomBookingObj> GetUpcomingBookingSchedules(long AreaId = 0)
        {
            var bookingRoomVM = new List<ReturnRoomBookingObj>();
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));
                // Mirrors GetOngoingBookingSchedules but calls the upcoming variant, with the same
                // token, AreaId and exception handling.
                bookingRoomVM = eslImageConfigurationService.GetUpcomingBookingSchedules(DecryptedAccessToken, AreaId);

            }
            catch (Exception ex)
            {

            }
            return bookingRoomVM;
        }

        [HttpPost]
        public bool DeleteRoomBooking(string BookingScheduleId)
        {
            // The initial true is never returned as is. A null token returns false, an exception
            // sets false, and otherwise the service's result replaces it.
            bool Deleted = true;
            try
            {

                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));

                if (DecryptedAccessToken == null)
                    return false;

                Deleted = eslImageConfigurationService.DeleteRoomBooking(BookingScheduleId, DecryptedAccessToken);

            }
            catch (Exception ex)
            {
                Deleted = false;
            }
            return Deleted;

        }

        [HttpPost]
        public AvailableRoom GetRoom(long getSpecificRoomId = 0)
        {
            var availableroom = new AvailableRoom();
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));
                if (DecryptedAccessToken == null)
                    return null;

                // The service returns every room-related collection for the token, and the block
                // below narrows them only when a room id is supplied.
                availableroom = eslImageConfigurationService.GetRoom(DecryptedAccessToken);
                // Example with getSpecificRoomId = 7: Allffarea keeps entries whose Id is 7, and
                // the first of them supplies BranchId and LocationId. AllBranches and Location are
                // then cut to those ids, and BookedRoom to Id 7. If no area has Id 7, both ids
                // fall back to 0, so branches and locations are filtered to Id 0.
                if (getSpecificRoomId != 0)
                {
                    availableroom.Allffarea = availableroom.Allffarea.Where(w => w.Id == getSpecificRoomId).ToList();
                    var allffarea = availableroom.Allffarea.FirstOrDefault();
                    var branchId = (allffarea as object).IsNullOrEmpty() ? 0 : allffarea.BranchId;
                    var location = (allffarea as object).IsNullOrEmpty() ? 0 : allffarea.LocationId;
                    availableroom.AllBranches = availableroom.AllBranches.Where(w => w.Id == branchId).ToList();
                    availableroom.Location = availableroom.Location.Where(w => w.Id == location).ToList();
                    availableroom.BookedRoom = availableroom.BookedRoom.Where(w => w.Id == getSpecificRoomId).ToList();
                    // QrDetails receives the serialized form of the single matched area, or of
                    // null when none matched.
                    availableroom.QrDetails = (allffarea as object).Serialize();
                }

            }
            catch (Exception ex)
            {

            }
            return availableroom;
        }


        [HttpPost]
        public string CreateLocation(Locations locations)
        {
            // The service's string result is returned as is. An empty string remains only if the
            // service never assigns, and a null token returns null.
            var workflowToButtonMapped = "";
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));
                if (DecryptedAccessToken == null)
                    return null;
                workflowToButtonMapped = eslImageConfigurationService.CreateLocation(locations, DecryptedAccessToken);

            }
            catch (Exception ex)
            {
                // A failure is reported as text starting with "Failed! " followed by the full
                // exception text, in the same string channel as a success result.
                workflowToButtonMapped = "Failed! " + ex.ToString();
            }
            return workflowToButtonMapped;

        }

        [HttpPost]
        public BookingReturn BookRoom(RoomBookingObj roomBookingObj)
        {
            var bookingReturn = new BookingReturn();
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));
                // A null token returns an empty BookingReturn with the framework's normal status.
                if (DecryptedAccessToken == null)
                    return bookingReturn;

                bookingReturn = eslImageConfigurationService.BookRoom(roomBookingObj, DecryptedAccessToken);


            }
            catch (Exception ex)
            {
                // This is the one action that sets the real HTTP status to 500. The body is still
                // the BookingReturn as it stood before the exception.
                Response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            return bookingReturn;
        }

        [HttpPost]
        public ApiResponse BookingRoom(RoomBookingObj roomBookingObj)
        {
            var apiResponse = new ApiResponse();
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));
                // A null token yields a default ApiResponse here rather than null.
                if (DecryptedAccessToken == null)
                    return apiResponse;

                // This takes the same input as BookRoom but maps the service's IsSuccessful flag
                // onto the body: true gives 200 with Data, false gives 400. ErrorMessage is copied
                // in both cases.
                var response = eslImageConfigurationService.BookingRoom(roomBookingObj, DecryptedAccessToken);
                if (response.IsSuccessful)
                {
                    apiResponse.Status = (int)HttpStatusCode.OK;
                    apiResponse.Data = response.Data;
                    apiResponse.Error = response.ErrorMessage;
                }
                else
                {
                    apiResponse.Status = (int)HttpStatusCode.BadRequest;
                    apiResponse.Error = response.ErrorMessage;
                }

            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)HttpStatusCode.InternalServerError;
                apiResponse.Error = ex.GetExceptionDetails();
            }
            return apiResponse;
        }

        /// <summary>
        /// get Room Details by Area Id
        /// </summary>
        /// <param name="areaId"></param>
        /// <returns></returns>
        [HttpGet]
        public List<ReturnRoomBookingObj> GetRoomBookingDetailByAreaId(long areaId)
        {

            var roombookingvm = new List<ReturnRoomBookingObj>();
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));

                if (DecryptedAccessToken == null)
                    return null;

                // On a null token this returns null. Any exception yields the empty list created
                // above.
                roombookingvm = eslImageConfigurationService.GetRoomBookingDetailByAreaId(areaId, DecryptedAccessToken);
            }
            catch (Exception ex)
            {

            }

            return roombookingvm;

        }

        [HttpGet]
        public ReturnRoomBookingObj GetRoomBookingDetails([FromQuery] BookingScheduleVM bookingScheduleObj)
        {
            var roomBookingVM = new ReturnRoomBookingObj();
            try
            {
                var DecryptedAccessToken = (Helpers.Utility.DecryptHexAccessToken(null, Request.Headers["AToken"], ""));
                if (DecryptedAccessToken == null)
                    return null;

                // The query-bound BookingScheduleVM is passed to the service unchecked. A null
                // token returns null, and an exception returns the empty object created above.
                roomBookingVM = eslImageConfigurationService.GetRoomBookingDetails(bookingScheduleObj, DecryptedAccessToken);
            }
            catch (Exception ex)
            {

            }
            return roomBookingVM;

        }

        #region Booking Module Service
        /// <summary>
        /// AllowAnonymous exempts this action from authorization policies, and unlike every other
        /// action it performs no AToken check either.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public ApiResponse BookRoomConfigModule(BookRoomConfigModuleVM bookRoomConfigModuleVM)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                // A new RetailCamControlPanelContext is built with its parameterless constructor
                // instead of the injected one. Only the view model reaches
                // BookingSchedulesService, with no token.
                RetailCamControlPanelContext retailCamControlPanelContext = new RetailCamControlPanelContext();
                Services.BookingSchedulesService bookingSchedulesService = new Services.BookingSchedulesService(retailCamControlPanelContext);
                apiResponse = bookingSchedulesService.BookRoomConfigModuleService(bookRoomConfigModuleVM);
            }
            catch (Exception ex)
            {
                apiResponse.Status = (int)HttpStatusCode.InternalServerError;
                // Errors follow the GetExceptionDetails convention, with the 500 code carried only
                // inside the returned body.
                apiResponse.Error = ex.GetExceptionDetails();
            }
            return apiResponse;
        }
        #endregion
    }
}
