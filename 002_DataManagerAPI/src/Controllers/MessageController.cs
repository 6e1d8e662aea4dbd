/*
 * Exposes anonymous POST actions for sending and resending messages and for saving uploaded files,
 * each creating a fresh MessageService per call. Before files are saved, the requested directory
 * is checked for parent-directory segments and then prefixed with Utility.Root().
 */
using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Service;
using FensaTix.Utility.ViewModel;
using ResponseVM = DataManagerAPI.ViewModels.ResponseVM;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    [AllowAnonymous]
    public class MessageController : ControllerBase
    {
        public MessageController()
        {
        }


        [HttpPost]
        public ResponseVM SendMessage(SendMessageRequest sendMessageRequest)
        {
            ResponseVM responseVM = new ResponseVM();
            try
            {
                MessageService messageService = new MessageService();
                // Exceptions from the service become IsSuccessful false with the exception
                // message; otherwise the service's ResponseVM is returned unchanged.
                responseVM = messageService.SendMessage(sendMessageRequest);
            }
            catch (Exception ex)
            {
                responseVM.IsSuccessful = false;
                responseVM.ErrorMessage = ex.Message;
            }

            return responseVM;
        }

        [HttpPost]
        public List<string> SaveUploadedMultipleFiles(string saveDirectory, IFormFileCollection uploadedFileCollection, bool isGuidFilename)
        {
            List<string> savedFiles = new List<string>();
            try
            {
                // A null directory is treated as empty, so files go directly under the root path.
                if (saveDirectory is null)
                {
                    saveDirectory = string.Empty;
                }
                if (HasParentSegment(saveDirectory))
                {
                    throw new ArgumentException("Invalid directory.", nameof(saveDirectory));
                }
                // Plain string concatenation, so any separator between the root and the directory
                // must come from Root() or from the caller's value.
                saveDirectory = Utility.Root() + saveDirectory;

                MessageService messageService = new MessageService();
                savedFiles = messageService.SaveUploadedMultipleFiles(saveDirectory, uploadedFileCollection, isGuidFilename);
            }
            catch (Exception)
            {
                throw;
            }
            return savedFiles;
        }

        /// <summary>
        /// Splits on both slash kinds and flags any trimmed segment of two or more characters made
        /// only of dots: "a/../b" and "a/ ... /b" return true, while "." and "a..b" return false.
        /// </summary>
        private static bool HasParentSegment(string directory)
        {
            foreach (string segment in directory.Split('/', '\\'))
            {
                string name = segment.Trim();
                if (name.Length >= 2 && name.Trim('.').Length == 0)
                {
                    return true;
                }
            }
            return false;
        }

        [HttpPost]
        public ResponseVM ResendMessage(Guid MessageJobId)
        {
            MessageService messageService = new MessageService();
            return messageService.ResendMessage(MessageJobId);
        }

        [HttpPost]
        public ResponseVM BulkResentMessage(DateTime? startDate, DateTime? endDate)
        {
            MessageService messageService = new MessageService();
            // Null dates are passed straight through to the service, which decides what an
            // open-ended range means.
            return messageService.BulkResendMessage(startDate, endDate);
        }


    }
}
