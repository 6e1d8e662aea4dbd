/*
 * Receives a notification payload over POST and records it in three steps. It stores the message,
 * then links that message to the payload's device, then writes an event log entry describing the
 * threshold breach. The order matters because the link uses the message's Id, which is read only
 * after the message is created. Any exception yields status 500 with exception details.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace DataManagerAPI.Controllers {
    [ApiController]
    [Route("[controller]/[action]")]
    public class ServerListenerController : ControllerBase {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;
        private readonly NotificationMessageService notificationMessageService;
        private readonly NotificationUserLinkService notificationUserLinkService;
        private readonly GeneralLogService generalLogService;

        public ServerListenerController (RetailCamControlPanelContext retailCamControlPanelContext) {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
            // Both notification services are built on the same injected context, so the message
            // and its link go through one database context.
            this.notificationMessageService = new NotificationMessageService (retailCamControlPanelContext);
            this.notificationUserLinkService = new NotificationUserLinkService (retailCamControlPanelContext);
            this.generalLogService = new GeneralLogService ();
        }

        [HttpPost]
        public async Task<JsonResult> Consumer_ProcessNotificationMessage (NotificationModuleViewModel notificationModulePayload) {
            var response = new ApiResponse ();
            try {
                var notificationMessage = new NotificationMessages {
                    MessageContent = notificationModulePayload.MessageContent,
                    NotificationDateTime = notificationModulePayload.NotificationDateTime,
                };
                this.notificationMessageService.CreateNotificationMessage (notificationMessage);

                // NotificationMessageId is read from the message after CreateNotificationMessage
                // has returned. UserId and the read time stay null, while ReadStatus 0 and source
                // 2 are fixed.
                var notificationUserLink = new NotificationUserLinks {
                    NotificationMessageId = notificationMessage.Id,
                    UserId = null,
                    ReadStatus = 0,
                    ReadStatusUpdatedDateTime = null,
                    NotificationReadSource = 2,
                    DeviceId = notificationModulePayload.DeviceId,
                };

                // The link is stored before the log entry, so a failure in logging still leaves
                // the message and its link in place.
                this.notificationUserLinkService.CreateNotificationUserLink (notificationUserLink);
 
                // The breach type, its id and its value are serialized to JSON below and passed to
                // the log as its detail text.
                var eventActionDetails = new EventLogActionDetails {
                    Type = notificationModulePayload.Type,
                    TypeID = notificationModulePayload.TypeId,
                    Value = notificationModulePayload.BreachValue,
                };

                var isSuccess = await this.generalLogService.CreateLog (LogType.EventLog, 0, "Threshold Breached", Newtonsoft.Json.JsonConvert.SerializeObject (eventActionDetails), "", ControllerContext.ActionDescriptor);

            } catch (Exception e) {
                response.Status = 500;
                response.Error = VariableExtension.GetExceptionDetails (e);
            }

            return response.ToJsonResult ();
        }
    }
}
