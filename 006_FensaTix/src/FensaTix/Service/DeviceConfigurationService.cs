using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using FensaTix.Repository;
using FensaTix.TORTELIOEnum;
using Newtonsoft.Json;

namespace FensaTix.Service
{
    /// <summary>
    /// Configuration jobs for devices: each request is kept as a pending job that the device picks up.
    /// </summary>
    public class DeviceConfigurationService
    {
        private readonly DeviceConfigurationJobRequestsRepository _jobRequestsRepository = new DeviceConfigurationJobRequestsRepository();

        /// <summary>
        /// Adds a pending job that sets the configuration key of the device to the values; the answer's Data is the
        /// job's id.
        /// </summary>
        public ResponseVM CreateConfigurationJobRequest(long requestedByUserId, string deviceSerial, string configKey, object configValues)
        {
            var jobRequest = new DeviceConfigurationJobRequests
            {
                Id = Guid.NewGuid(),
                DeviceSerial = deviceSerial,
                ConfigKey = configKey,
                ConfigValue = JsonConvert.SerializeObject(configValues),
                Status = (int)DeviceConfigurationJobStatus.Pending,
                RequestedByUserId = requestedByUserId,
                CreatedUtcDateTime = DateTime.UtcNow
            };
            _jobRequestsRepository.Create(jobRequest);
            return new ResponseVM { IsSuccessful = true, Data = jobRequest.Id };
        }
    }
}
