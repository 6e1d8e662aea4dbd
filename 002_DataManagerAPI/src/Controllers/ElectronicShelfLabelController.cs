/*
 * Forwards electronic shelf label requests to an ElectronicShelfLabelService and turns each
 * ResponseVM into an ApiResponse. On success Data is copied, on failure Status is 400 with the
 * service's ErrorMessage, and any exception gives 500. DrawEslBitmapImage first looks up the
 * template id for the ESL serial in the RetailCamControlPanel database. SyncEslBitmapImage first
 * resolves a user id from the AToken header, while SyncEslBitmapImageModule calls the same sync
 * with a fixed user id of 0.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class ElectronicShelfLabelController : ControllerBase
    {
        /// <summary>
        /// Built in the constructor with no arguments, so each controller instance gets its own
        /// service.
        /// </summary>
        private readonly ElectronicShelfLabelService electronicShelfLabelService;

        public ElectronicShelfLabelController()
        {
            electronicShelfLabelService = new ElectronicShelfLabelService();
        }

        [HttpPost]
        public ApiResponse GetImageByteString(EslPayload eslPayload)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                // On success only Data is filled in; Status keeps whatever ApiResponse starts
                // with.
                ResponseVM responseVM = electronicShelfLabelService.GetImageByteString(eslPayload);
                if (responseVM.IsSuccessful)
                {
                    apiResponse.Data = responseVM.Data;
                }
                else
                {
                    apiResponse.Status = 400;
                    apiResponse.Error = responseVM.ErrorMessage;
                }
            }
            catch (System.Exception ex)
            {
                apiResponse.Status = 500;
                apiResponse.Error = ex.GetExceptionDetails();
            }
            return apiResponse;
        }

        [HttpPost]
        public ApiResponse PreviewEslTemplate(EslPreviewPayload eslPreviewPayload)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                ResponseVM responseVM = electronicShelfLabelService.PreviewEslTemplate(eslPreviewPayload);
                if (responseVM.IsSuccessful)
                {
                    apiResponse.Data = responseVM.Data;
                }
                else
                {
                    apiResponse.Status = 400;
                    apiResponse.Error = responseVM.ErrorMessage;
                }
            }
            catch (System.Exception ex)
            {
                apiResponse.Status = 500;
                apiResponse.Error = ex.GetExceptionDetails();
            }
            return apiResponse;
        }

        [HttpPost]
        public ApiResponse DrawEslBitmapImage(EslPayload eslPayload)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                //Get templateId
                using (RetailCamControlPanelContext retailCamControlPanelContext = new RetailCamControlPanelContext())
                {
                    // Reads the template id as a string from the first EslTag whose Serial
                    // matches, replacing any TemplateId the caller sent. No matching tag gives
                    // null, which returns 400 before the service is called.
                    eslPayload.TemplateId = retailCamControlPanelContext.EslTags
                        .Where(w => w.Serial == eslPayload.EslSerial)
                        .Select(s => s.EsltemplateId.ToString()).FirstOrDefault();

                    if (eslPayload.TemplateId == null)
                    {
                        return new ApiResponse { Status = 400, Error = "No ESL Template is linked to this ESL Serial: " + eslPayload.EslSerial };
                    }
                }

                // The context has been disposed by this point, and the payload now carries the
                // looked-up TemplateId.
                ResponseVM responseVM = electronicShelfLabelService.DrawEslBitmapImage(eslPayload);

                if (responseVM.IsSuccessful)
                {
                    apiResponse.Data = responseVM.Data;
                }
                else
                {
                    apiResponse.Status = 400;
                    apiResponse.Error = responseVM.ErrorMessage;
                }

            }
            catch (System.Exception ex)
            {
                apiResponse.Status = 500;
                apiResponse.Error = ex.GetExceptionDetails();
            }
            return apiResponse;
        }

        [HttpPost]
        public ApiResponse SyncEslBitmapImage(List<EslSyncPayload> eslSyncPayloadList = null)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                var aToken = (string)this.Request.Headers["AToken"];
                // Only the AToken header is decrypted here, with an empty string in the
                // AccessToken slot.
                var decryptedAToken = Utility.DecryptHexAccessToken(string.Empty, aToken, "");

                Users users = null;
                // The user id stays -1 when no Users row matches the token's UserID, and -1 is
                // then passed to the service.
                long userId = -1;
                using (RetailCamControlPanelContext retailCamControlPanelContext = new RetailCamControlPanelContext())
                {
                    users = retailCamControlPanelContext.Users
                            .Where(w => w.Id == decryptedAToken.UserID)
                            .FirstOrDefault();
                }

                if (!users.IsNullOrEmpty())
                {
                    userId = users.Id;
                }

                ResponseVM responseVM = electronicShelfLabelService.SyncEslBitmapImage(userId, eslSyncPayloadList);

                // A successful sync returns no Data.
                if (!responseVM.IsSuccessful)
                {
                    apiResponse.Status = 400;
                    apiResponse.Error = responseVM.ErrorMessage;
                }
            }
            catch (System.Exception ex)
            {
                apiResponse.Status = 500;
                apiResponse.Error = ex.GetExceptionDetails();
            }
            return apiResponse;
        }

        [HttpPost]
        public ApiResponse SyncEslBitmapImageModule(List<EslSyncPayload> eslSyncPayloadList = null)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                // Makes the same service call as SyncEslBitmapImage, but with user id 0 and
                // without reading any header.
                ResponseVM responseVM = electronicShelfLabelService.SyncEslBitmapImage(0, eslSyncPayloadList);

                if (!responseVM.IsSuccessful)
                {
                    apiResponse.Status = 400;
                    apiResponse.Error = responseVM.ErrorMessage;
                }
            }
            catch (System.Exception ex)
            {
                apiResponse.Status = 500;
                apiResponse.Error = ex.GetExceptionDetails();
            }
            return apiResponse;
        }


        [HttpGet]
        public ApiResponse GetUsageType(string templateId)
        {
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                // Unlike the other actions, a failure here also copies the service Message. The
                // catch puts the plain exception message in Error and the full details in Message.
                ResponseVM responseVM = electronicShelfLabelService.GetUsageType(templateId);
                if (responseVM.IsSuccessful)
                {
                    apiResponse.Data = responseVM.Data;
                }
                else
                {
                    apiResponse.Status = 400;
                    apiResponse.Error = responseVM.ErrorMessage;
                    apiResponse.Message = responseVM.Message;
                }
            }
            catch (System.Exception ex)
            {
                apiResponse.Status = 500;
                apiResponse.Error = ex.Message;
                apiResponse.Message = ex.GetExceptionDetails();
            }
            return apiResponse;
        }
    }
}
