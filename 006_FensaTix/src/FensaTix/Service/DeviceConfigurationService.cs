using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using FensaTix.DomainObject.Device;
using FensaTix.DomainObject.Device.Configuration;
using FensaTix.DomainObject.Device.Configuration.Factory;
using FensaTix.Repository;
using FensaTix.TORTELIOEnum;
using Newtonsoft.Json;
using MethodResponse = VelbeMex.ViewModel.MethodResponse;

namespace FensaTix.Service
{
    /// <summary>
    /// Settings of a device kept in the control panel (DeviceVerificationDetails), and configuration jobs for
    /// devices: each request is kept as a pending job that the device picks up.
    /// </summary>
    public class DeviceConfigurationService
    {
        private readonly DeviceConfigurationJobRequestsRepository _jobRequestsRepository = new DeviceConfigurationJobRequestsRepository();

        /// <summary>
        /// Adds a pending job that sets the configuration key of the device to the values, once the key's handler
        /// (DeviceConfigurationFactory) takes them; the answer's Data is the job's id.
        /// </summary>
        public ResponseVM CreateConfigurationJobRequest(long requestedByUserId, string deviceSerial, string configKey, object configValues)
        {
            string configValue = JsonConvert.SerializeObject(configValues);
            DeviceConfiguration configuration = DeviceConfigurationFactory.CreateInstance(new Device { Serial = deviceSerial }, configKey, configValue);
            if (!configuration.Validate())
            {
                return ResponseVM.CreateFail($"The value of {configKey} is not valid.");
            }
            var jobRequest = new DeviceConfigurationJobRequests
            {
                Id = Guid.NewGuid(),
                DeviceSerial = deviceSerial,
                ConfigKey = configKey,
                ConfigValue = configValue,
                Status = (int)DeviceConfigurationJobStatus.Pending,
                RequestedByUserId = requestedByUserId,
                CreatedUtcDateTime = DateTime.UtcNow
            };
            _jobRequestsRepository.Create(jobRequest);
            return new ResponseVM { IsSuccessful = true, Data = jobRequest.Id };
        }

        /// <summary>
        /// Sets the end of a device's tuning; fails when the device has no verification detail.
        /// </summary>
        public MethodResponse UpdateDeviceVerificationDetailTuningEndDateTime(string deviceSerial, DateTime tuningEndDateTime)
        {
            var response = new MethodResponse();
            var repository = new DeviceVerificationDetailRepository();
            var details = repository.GetByDeviceSerial(deviceSerial).FirstOrDefault();
            if (details == null)
            {
                response.IsSuccessful = false;
                response.Message = $"Device {deviceSerial} has no verification detail.";
                return response;
            }
            details.TuningEndDateTime = tuningEndDateTime;
            repository.Upsert(details);
            response.IsSuccessful = true;
            response.Message = "Tuning end date time updated.";
            return response;
        }
    }
}
