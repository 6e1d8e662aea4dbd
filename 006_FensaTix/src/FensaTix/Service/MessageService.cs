using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Repository;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using VelbeMex.Enums;

namespace FensaTix.Service
{
    /// <summary>
    /// Sends messages through the gateway their type names (Novu or Rocket.Chat, at the NovuUrl / RocketChatUrl
    /// settings), keeps each as a MessageJobs row so that it can be sent again, and saves uploaded files.
    /// </summary>
    public class MessageService
    {
        /// <summary>MessageJobs.Status of a message whose last send succeeded.</summary>
        public const int Sent = 1;
        /// <summary>MessageJobs.Status of a message whose last send failed.</summary>
        public const int Failed = 2;

        private readonly MessageJobsRepository _messageJobsRepository;

        public MessageService()
        {
            _messageJobsRepository = new MessageJobsRepository();
        }

        /// <summary>
        /// Stores the message as a job and sends it; Data is the job's Id.
        /// </summary>
        public ResponseVM SendMessage(SendMessageRequest sendMessageRequest)
        {
            if (sendMessageRequest == null || sendMessageRequest.Recipients == null || sendMessageRequest.Recipients.Count == 0)
            {
                return ResponseVM.CreateFail("No recipient given.");
            }
            var job = new MessageJobs
            {
                Id = Guid.NewGuid(),
                MessageType = (int)sendMessageRequest.MessageType,
                Request = JsonConvert.SerializeObject(sendMessageRequest),
                CreatedUtcDateTime = DateTime.UtcNow,
            };
            _messageJobsRepository.Create(job);
            return Send(job);
        }

        /// <summary>
        /// Saves each uploaded file in the folder (made when missing), under a new GUID name (keeping the extension)
        /// or its own file name; gives back the saved paths.
        /// </summary>
        public List<string> SaveUploadedMultipleFiles(string saveDirectory, IFormFileCollection uploadedFileCollection, bool isGuidFilename)
        {
            var savedFiles = new List<string>();
            Directory.CreateDirectory(saveDirectory);
            foreach (IFormFile file in uploadedFileCollection ?? new FormFileCollection())
            {
                string fileName = isGuidFilename ? Guid.NewGuid() + Path.GetExtension(file.FileName) : Path.GetFileName(file.FileName);
                string path = Path.Combine(saveDirectory, fileName);
                using (var stream = new FileStream(path, FileMode.Create))
                {
                    file.CopyTo(stream);
                }
                savedFiles.Add(path);
            }
            return savedFiles;
        }

        /// <summary>
        /// Sends the stored message again.
        /// </summary>
        public ResponseVM ResendMessage(Guid messageJobId)
        {
            var job = _messageJobsRepository.GetOne(j => j.Id == messageJobId);
            if (job == null)
            {
                return ResponseVM.CreateFail($"Message job {messageJobId} not found.");
            }
            return Send(job);
        }

        /// <summary>
        /// Sends again every message created in the period (either bound may be open) whose last send failed; Data
        /// is the number sent successfully.
        /// </summary>
        public ResponseVM BulkResendMessage(DateTime? startDate, DateTime? endDate)
        {
            var jobs = _messageJobsRepository.GetWhere(j => j.Status != Sent
                && (startDate == null || j.CreatedUtcDateTime >= startDate)
                && (endDate == null || j.CreatedUtcDateTime <= endDate));
            int sent = jobs.Count(job => Send(job).IsSuccessful);
            return new ResponseVM
            {
                IsSuccessful = sent == jobs.Count,
                Message = $"{sent} of {jobs.Count} messages resent.",
                ErrorMessage = sent == jobs.Count ? null : $"{jobs.Count - sent} messages failed again.",
                Data = sent,
            };
        }

        private ResponseVM Send(MessageJobs job)
        {
            var request = JsonConvert.DeserializeObject<SendMessageRequest>(job.Request);
            var result = new ResponseVM { Data = job.Id };
            try
            {
                var answers = new JArray();
                foreach (var (url, body) in GatewayCalls(request))
                {
                    var restRequest = new RestRequest(Method.POST);
                    restRequest.AddParameter("application/json", body.ToString(Formatting.None), ParameterType.RequestBody);
                    IRestResponse response = new RestClient(url).Execute(restRequest);
                    if (!response.IsSuccessful)
                    {
                        throw new Exception($"{url}: {(int)response.StatusCode} {response.ErrorMessage ?? response.Content}");
                    }
                    answers.Add(string.IsNullOrEmpty(response.Content) ? JValue.CreateNull() : JToken.Parse(response.Content));
                }
                job.Status = Sent;
                job.Response = answers.ToString(Formatting.None);
                job.ErrorMessage = null;
                job.SentUtcDateTime = DateTime.UtcNow;
                result.IsSuccessful = true;
                result.Message = "Message sent.";
            }
            catch (Exception ex)
            {
                job.Status = Failed;
                job.ErrorMessage = ex.Message;
                result.ErrorMessage = ex.Message;
            }
            job.AttemptCount++;
            _messageJobsRepository.Update(job);
            return result;
        }

        /// <summary>
        /// Novu: one event trigger of the template for all recipients (subscribers). Rocket.Chat: one post of the text
        /// to each recipient (channel or @user).
        /// </summary>
        private static IEnumerable<(string, JObject)> GatewayCalls(SendMessageRequest request)
        {
            var payload = request.Payload == null ? new JObject() : JObject.FromObject(request.Payload);
            payload["subject"] = request.Subject;
            payload["content"] = request.Content;
            switch (request.MessageType)
            {
                case MessageEnum.Novu:
                    yield return (GatewayUrl("NovuUrl") + "v1/events/trigger", new JObject
                    {
                        ["name"] = request.TemplateId,
                        ["to"] = new JArray(request.Recipients.Select(r => new JObject { ["subscriberId"] = r })),
                        ["payload"] = payload,
                    });
                    break;
                case MessageEnum.RocketChat:
                    foreach (string recipient in request.Recipients)
                    {
                        yield return (GatewayUrl("RocketChatUrl") + "api/v1/chat.postMessage", new JObject
                        {
                            ["channel"] = recipient,
                            ["text"] = string.IsNullOrEmpty(request.Subject) ? request.Content : request.Subject + "\n" + request.Content,
                        });
                    }
                    break;
                default:
                    throw new Exception($"Message type {request.MessageType} not supported.");
            }
        }

        private static string GatewayUrl(string setting)
        {
            string url = SystemSettingService.GetRCCPSystemSetting(setting);
            if (string.IsNullOrEmpty(url))
            {
                throw new Exception($"The {setting} setting is missing.");
            }
            return url.EndsWith("/") ? url : url + "/";
        }
    }
}
