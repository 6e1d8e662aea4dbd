using System;
using System.Linq;
using FensaTix.Repository;
using MethodResponse = VelbeMex.ViewModel.MethodResponse;

namespace FensaTix.Service
{
    /// <summary>
    /// Settings of a device kept in the control panel (DeviceVerificationDetails).
    /// </summary>
    public partial class DeviceConfigurationService
    {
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
