/*
 * Reads and changes device records in the camera repository, using a device's company serial as
 * the key. Activation and deactivation set IsDisabled, save the camera and post a success record
 * to the logging module. On any failure they post a failed record with the error message and
 * rethrow. Heartbeat updates write the device's timestamps to both the camera row and its health
 * check row, and do not log. Each method rethrows errors as a plain Exception whose message is the
 * name of the method in the exception's first stack frame, then " : ", then the original message.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.TORTELIOEnum;
using FensaTix.Repository;
using FensaTix.Repository.CentralServerControl;
using Microsoft.EntityFrameworkCore.Internal;
using System;
using FensaTix.Database;
using FensaTix.Domain.Services;
using VelbeMex.ViewModel;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using Service.ViewModel;
using FensaTix.v3.Domain.Objects;

namespace FensaTix.Domain.Services
{
    public class DeviceManager
    {
        /// <summary>
        /// The logging endpoint is fixed once per instance: Config.json's LoggingModuleAPIUrl, else the host
        /// TORTELIOUtility.IsStaging() picks, so every device action logged by this instance goes to the same host.
        /// </summary>
        string LoggingModuleAPIUrl = DataManagerAPI.Helpers.Utility.GetThisServerDataManagerHostAddress("LoggingModuleAPIUrl",
            TORTELIOUtility.IsStaging() ? "http://192.168.2.60:8783" : "https://logging.vendor.example");
        public void GetDevices()
        {
            try { }
            catch (Exception ex) { throw new Exception(new System.Diagnostics.StackTrace(ex).GetFrame(0).GetMethod().Name + " : " + ex.Message); }
        }
        public void GetDevice(string deviceSerial)
        {
            try
            {
                FfcameraRepository ffCameraRepository = new FfcameraRepository();
                Ffcameras ffCamera = ffCameraRepository.GetOneByCompanySerial(deviceSerial);
            }
            catch (Exception ex) { throw new Exception(new System.Diagnostics.StackTrace(ex).GetFrame(0).GetMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// A missing device throws inside the try, so it is logged as failed and surfaces as
        /// "ActivateDevice : Device not found". An error from a repository call takes the name of
        /// the method where it was thrown instead.
        /// </summary>
        public void ActivateDevice(string deviceSerial)
        {
            try
            {
                FfcameraRepository ffCameraRepository = new FfcameraRepository();
                Ffcameras ffCamera = ffCameraRepository.GetOneByCompanySerial(deviceSerial);
                if (ffCamera == null) { throw new Exception("Device not found"); }

                ffCamera.IsDisabled = false;
                ffCameraRepository.Update(ffCamera);

                // The success record is posted only after the camera update returns. If this post
                // throws, the catch still runs and posts a failed record for a change that is
                // already saved.
                String url = LoggingModuleAPIUrl;
                DeviceActionVM deviceActionVM = new DeviceActionVM { DeviceSerial = deviceSerial, Detail = "Activated", Status = "success" };
                // Enum ToString yields the member name, so the request goes to the base URL plus
                // "/Log?logType=Device".
                TORTELIOUtility.PostUsingAPICall<object>(url + "/Log?logType=" + SiteRefurbishment_LogType.Device.ToString(), deviceActionVM);
            }
            catch (Exception ex)
            {
                String url = LoggingModuleAPIUrl;
                DeviceActionVM deviceActionVM = new DeviceActionVM { DeviceSerial = deviceSerial, Detail = ex.Message, Status = "failed" };
                // If this post throws, its exception leaves the catch block and the wrapped
                // exception below is never thrown.
                TORTELIOUtility.PostUsingAPICall<object>(url + "/Log?logType=" + SiteRefurbishment_LogType.Device.ToString(), deviceActionVM);

                // The new exception keeps only the message; the original exception type and stack
                // trace are not attached as an inner exception.
                throw new Exception(new System.Diagnostics.StackTrace(ex).GetFrame(0).GetMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Mirrors ActivateDevice, except that it sets IsDisabled to true and logs "Deactivated" on
        /// success.
        /// </summary>
        public void DeactivateDevice(string deviceSerial)
        {
            try
            {
                FfcameraRepository ffCameraRepository = new FfcameraRepository();
                Ffcameras ffCamera = ffCameraRepository.GetOneByCompanySerial(deviceSerial);
                if (ffCamera == null) { throw new Exception("Device not found"); }

                ffCamera.IsDisabled = true;
                ffCameraRepository.Update(ffCamera);

                String url = LoggingModuleAPIUrl;
                DeviceActionVM deviceActionVM = new DeviceActionVM { DeviceSerial = deviceSerial, Detail = "Deactivated", Status = "success" };
                TORTELIOUtility.PostUsingAPICall<object>(url + "/Log?logType=" + SiteRefurbishment_LogType.Device.ToString(), deviceActionVM);
            }
            catch (Exception ex)
            {
                String url = LoggingModuleAPIUrl;
                DeviceActionVM deviceActionVM = new DeviceActionVM { DeviceSerial = deviceSerial, Detail = ex.Message, Status = "failed" };
                TORTELIOUtility.PostUsingAPICall<object>(url + "/Log?logType=" + SiteRefurbishment_LogType.Device.ToString(), deviceActionVM);

                throw new Exception(new System.Diagnostics.StackTrace(ex).GetFrame(0).GetMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// DataTimestamp goes to both rows, while the local and UTC upload times go only to the
        /// health check row. The camera update runs before the health check upsert, so a failing
        /// upsert leaves the camera change in place.
        /// </summary>
        public void UpdateHeartbeat(UpdateDeviceHeartbeatVM updateDeviceHeartbeatVM)
        {
            try
            {
                FfcameraRepository ffCameraRepository = new FfcameraRepository();
                CounterHealthCheckRepository counterHealthCheckRepository = new CounterHealthCheckRepository();

                // Both lookups use CompanySerial; a device with no health check row yet gets a new
                // one, which the upsert below inserts.
                Ffcameras ffCamera = ffCameraRepository.GetOneByCompanySerial(updateDeviceHeartbeatVM.CompanySerial);
                CounterHealthChecks counterHealthCheck = counterHealthCheckRepository.GetOneByDeviceSerial(updateDeviceHeartbeatVM.CompanySerial) ?? new CounterHealthChecks { CompanySerial = updateDeviceHeartbeatVM.CompanySerial };
                // The health check is read before this check, but both reads come before any
                // write, so a missing device changes nothing.
                if (ffCamera == null) { throw new Exception("Device not found"); }

                ffCamera.LastHeartBeat = updateDeviceHeartbeatVM.DataTimestamp;
                counterHealthCheck.LastHeartBeat = updateDeviceHeartbeatVM.DataTimestamp;
                counterHealthCheck.LastHeartBeatDateTime = updateDeviceHeartbeatVM.UploadedLocalDateTime;
                counterHealthCheck.UtclastHeartBeatDateTime = updateDeviceHeartbeatVM.UploadedUTCDateTime;
                ffCameraRepository.Update(ffCamera);
                counterHealthCheckRepository.Upsert(counterHealthCheck);
            }
            catch (Exception ex)
            {
                throw new Exception(new System.Diagnostics.StackTrace(ex).GetFrame(0).GetMethod().Name + " : " + ex.Message);
            }
        }
    }
}
