/*
 * Manages one device at a time, keyed by its serial. It switches three WiFi settings by sending a
 * configuration job to the device and then saving the matching flag on the camera row. It
 * schedules a path-map data collection for the site's next usable operating window, records its
 * status and posts that status to the Operations log endpoint. It also stores device remarks
 * tagged with the company, branch and server the device is allocated to. Each WiFi setting first
 * passes through the firmware and patch check, which builds a fresh Device from the serial on
 * every call.
 */
using AutoMapper;
using VelbeMex.Enums;
using VelbeMex.ViewModel;
using FensaTix.Database;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Database.Remark;
using FensaTix.v3.Domain.Objects;
using FensaTix.TORTELIOException;
using FensaTix.Repository;
using FensaTix.Service;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using ResponseVM = DataManagerAPI.ViewModels.ResponseVM;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace FensaTix.v3.Domain.Services
{
    public class DeviceManager
    {
        /// <summary>
        /// Each of these three classes wraps one long value, 1 for on and 0 for off, sent as the
        /// single entry of a configuration job; the property name matches the part of its config
        /// key after the dot.
        /// </summary>
        private class WifiCountingConfigValue
        {
            public long Wificounting { get; set; }

            public WifiCountingConfigValue(long wificounting)
            {
                Wificounting = wificounting;
            }
        }

        private class WifiSSIDConfigValue
        {
            public long IsSSIDVisible { get; set; }

            public WifiSSIDConfigValue(long isSSIDVisible)
            {
                IsSSIDVisible = isSSIDVisible;
            }
        }

        private class WifiModuleConfigValue
        {
            public long Wifimodule { get; set; }

            public WifiModuleConfigValue(long wifimodule)
            {
                Wifimodule = wifimodule;
            }
        }

        private readonly FfcameraRepository _ffcameraRepository = new FfcameraRepository();
        private readonly FfBranchRepository _ffBranchRepository = new FfBranchRepository();
        private readonly FfbranchOperatingHoursRepository _ffbranchOperatingHoursRepository = new FfbranchOperatingHoursRepository();
        private readonly DeviceConfigurationService _deviceConfigurationService = new DeviceConfigurationService();
        private readonly DevicePathmapStatusRepository _devicePathmapStatusRepository = new DevicePathmapStatusRepository();
        private readonly DeviceRemarkRepository _deviceRemarkRepository = new DeviceRemarkRepository();
        /// <summary>
        /// This field is shared by every WiFi method on this instance, and each of them overwrites
        /// it with a freshly loaded row before changing and saving it.
        /// </summary>
        private Ffcameras ffcamEntity = new Ffcameras();

        private const string WIFI_COUNTING_CONFIG_KEY = "Wificounting.Wificounting";
        private const string WIFI_SSID_CONFIG_KEY = "Wificounting.IsSSIDVisible";
        private const string WIFI_MODULE_CONFIG_KEY = "Wificounting.Wifimodule";

        public Device GetDevice(string companySerial)
        {
            Device device = new Device(companySerial);
            return device;
        }
        /// <summary>
        /// Device family taken from the major firmware number; Other has no WiFi targets, so such
        /// devices never qualify.
        /// </summary>
        private enum CMType
        {
            Other = 0,
            CM3 = 1,
            CM4 = 2,
        }

        /// <summary>
        /// True only when both firmware and patch reach their family's targets; a missing firmware
        /// or patch string gives false rather than an error.
        /// </summary>
        private bool DeviceSupportWifiFeature(string deviceSerial)
        {
            try
            {
                Device device = GetDevice(deviceSerial);

                if (device == null)
                    throw new Exception();

                if (device.Firmware.IsNullOrEmpty() || device.PatchVersion.IsNullOrEmpty())
                    return false;

                return DeviceFirmwareSupportWifiFeature(device.Firmware) && DevicePatchSupportWifiFeature(device.Firmware, device.PatchVersion);

            }
            catch (Exception)
            {
                // Any failure here, including an unparseable firmware or patch string, reaches the
                // caller as this one generic exception and the original cause is dropped.
                throw new Exception("Failed to retrieve device information");
            }
        }

        private bool DeviceFirmwareSupportWifiFeature(string firmware)
        {
            CMType cmType = GetCMType(firmware);
            Version firmwareTarget = GetWifiFeatureTargetFirmware(cmType);

            if (firmwareTarget == null)
                return false;

            // Version needs at least two dot-separated numbers, so a value such as "3" throws.
            // Missing parts compare lower, so "3.4" is below the CM3 target 3.4.1, while "3.5.0"
            // passes.
            Version fw = new Version(firmware);
            return fw >= firmwareTarget;
        }

        private bool DevicePatchSupportWifiFeature(string firmware, string patchVersion)
        {
            CMType cmType = GetCMType(firmware);
            int? patchTarget = GetWifiFeatureTargetPatch(cmType);

            if (patchTarget == null)
                return false;

            // Strips every "p", so "p190" becomes 190, which meets the CM3 target of 184; any
            // other non-digit makes int.Parse throw.
            int currentPatch = int.Parse(patchVersion.Replace("p", ""));
            return currentPatch >= patchTarget;
        }

        /// <summary>
        /// Example: "4.6.2" has major 4 and gives CM4; "5.0.0" gives Other.
        /// </summary>
        private CMType GetCMType(string firmware)
        {
            Version fw = new Version(firmware);
            CMType cmType;

            switch (fw.Major)
            {
                case 3:
                    cmType = CMType.CM3;
                    break;
                case 4:
                    cmType = CMType.CM4;
                    break;
                default:
                    cmType = CMType.Other;
                    break;
            }
            return cmType;
        }

        /// <summary>
        /// Minimum firmware per family; null means the family never supports the feature.
        /// </summary>
        private Version GetWifiFeatureTargetFirmware(CMType cmType)
        {
            Version version;

            switch (cmType)
            {
                case CMType.CM3:
                    version = new Version("3.4.1");
                    break;
                case CMType.CM4:
                    version = new Version("4.6.0");
                    break;
                default:
                    version = null;
                    break;
            }
            return version;
        }

        /// <summary>
        /// Minimum patch number per family, checked on top of the firmware target, so both must be
        /// met.
        /// </summary>
        private int? GetWifiFeatureTargetPatch(CMType cmType)
        {
            int? patch;

            switch (cmType)
            {
                case CMType.CM3:
                    patch = 184;
                    break;
                case CMType.CM4:
                    patch = 15;
                    break;
                default:
                    patch = null;
                    break;
            }
            return patch;
        }

        /// <summary>
        /// Turns WiFi counting on or off. The job is created before the row is touched, so if job
        /// creation throws, the stored flag stays as it was.
        /// </summary>
        public void WifiCounting(string companySerial, [FromBody] JToken requestBody)
        {
            try
            {
                if (!DeviceSupportWifiFeature(companySerial))
                    throw new Exception("Device firmware or patch not supported");

                // The body must hold a boolean "Enabled"; a missing or non-boolean value throws
                // before anything is sent.
                bool enable = (bool)requestBody["Enabled"];

                if (enable)
                {
                    WifiCountingConfigValue configValue = new WifiCountingConfigValue(1);
                    var configValues = new List<WifiCountingConfigValue>() { configValue };
                    // Device id 0 and the serial identify the target; the list holds exactly one
                    // value, 1 here and 0 in the disable branch.
                    _deviceConfigurationService.CreateConfigurationJobRequest(0, companySerial, WIFI_COUNTING_CONFIG_KEY, configValues);
                    ffcamEntity = _ffcameraRepository.GetOneByCompanySerial(companySerial);
                    // The stored flag is the inverse of the request: enabling sets IsWifiDisabled
                    // to false.
                    ffcamEntity.IsWifiDisabled = false;
                    _ffcameraRepository.Upsert(ffcamEntity);
                }

                if (!enable)
                {
                    WifiCountingConfigValue configValue = new WifiCountingConfigValue(0);
                    var configValues = new List<WifiCountingConfigValue>() { configValue };
                    _deviceConfigurationService.CreateConfigurationJobRequest(0, companySerial, WIFI_COUNTING_CONFIG_KEY, configValues);
                    ffcamEntity = _ffcameraRepository.GetOneByCompanySerial(companySerial);
                    ffcamEntity.IsWifiDisabled = true;
                    _ffcameraRepository.Upsert(ffcamEntity);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same flow as WifiCounting, but the stored flag IsSsidvisible follows the request
        /// directly rather than inverted.
        /// </summary>
        public void WifiSSID(string companySerial, [FromBody] JToken requestBody)
        {
            try
            {
                if (!DeviceSupportWifiFeature(companySerial))
                    throw new Exception("Device firmware or patch not supported");

                bool enable = (bool)requestBody["Enabled"];

                if (enable)
                {
                    WifiSSIDConfigValue configValue = new WifiSSIDConfigValue(1);
                    var configValues = new List<WifiSSIDConfigValue>() { configValue };
                    _deviceConfigurationService.CreateConfigurationJobRequest(0, companySerial, WIFI_SSID_CONFIG_KEY, configValues);
                    ffcamEntity = _ffcameraRepository.GetOneByCompanySerial(companySerial);
                    ffcamEntity.IsSsidvisible = true;
                    _ffcameraRepository.Upsert(ffcamEntity);
                }

                if (!enable)
                {
                    WifiSSIDConfigValue configValue = new WifiSSIDConfigValue(0);
                    var configValues = new List<WifiSSIDConfigValue>() { configValue };
                    _deviceConfigurationService.CreateConfigurationJobRequest(0, companySerial, WIFI_SSID_CONFIG_KEY, configValues);
                    ffcamEntity = _ffcameraRepository.GetOneByCompanySerial(companySerial);
                    ffcamEntity.IsSsidvisible = false;
                    _ffcameraRepository.Upsert(ffcamEntity);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same flow as WifiCounting; IsWifiModuleDisabled is stored as the inverse of Enabled.
        /// </summary>
        public void WifiModule(string companySerial, [FromBody] JToken requestBody)
        {
            try
            {
                if (!DeviceSupportWifiFeature(companySerial))
                    throw new Exception("Device firmware or patch not supported");

                bool enable = (bool)requestBody["Enabled"];

                if (enable)
                {
                    WifiModuleConfigValue configValue = new WifiModuleConfigValue(1);
                    var configValues = new List<WifiModuleConfigValue>() { configValue };
                    _deviceConfigurationService.CreateConfigurationJobRequest(0, companySerial, WIFI_MODULE_CONFIG_KEY, configValues);
                    ffcamEntity = _ffcameraRepository.GetOneByCompanySerial(companySerial);
                    ffcamEntity.IsWifiModuleDisabled = false;
                    _ffcameraRepository.Upsert(ffcamEntity);
                }

                if (!enable)
                {
                    WifiModuleConfigValue configValue = new WifiModuleConfigValue(0);
                    var configValues = new List<WifiModuleConfigValue>() { configValue };
                    _deviceConfigurationService.CreateConfigurationJobRequest(0, companySerial, WIFI_MODULE_CONFIG_KEY, configValues);
                    ffcamEntity = _ffcameraRepository.GetOneByCompanySerial(companySerial);
                    ffcamEntity.IsWifiModuleDisabled = true;
                    _ffcameraRepository.Upsert(ffcamEntity);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// A call with only the request binds to this overload, which leaves both collection times
        /// unset.
        /// </summary>
        public void UpsertPathmapStatus(DevicePathmapStatusUpdateRequestVM statusUpdateRequestVM)
        {
            UpsertPathmapStatus(statusUpdateRequestVM, null, null);
        }

        /// <summary>
        /// Builds a fresh status row from the request, with UpdatedUtcDateTime set to now, and
        /// upserts it. The request's RequestId is not copied into the row and reaches Operations
        /// only through the posted body.
        /// </summary>
        public void UpsertPathmapStatus(DevicePathmapStatusUpdateRequestVM statusUpdateRequestVM, DateTime? collectionStartUtcDateTime = null, DateTime? collectionEndUtcDateTime = null)
        {
            DevicePathmapStatus newPathmapStatus = new DevicePathmapStatus()
            {
                DeviceSerial = statusUpdateRequestVM.DeviceSerial,
                CreatedUtcDateTime = statusUpdateRequestVM.CreatedUtcDateTime,
                UpdatedUtcDateTime = DateTime.UtcNow,
                State = (int)statusUpdateRequestVM.State,
                Remark = statusUpdateRequestVM.Remark
            };

            // Only supplied times are written, so a status change without a window leaves those
            // fields at the new object's defaults.
            if (collectionStartUtcDateTime != null)
                newPathmapStatus.CollectionStartUtcDateTime = collectionStartUtcDateTime.Value;

            if (collectionEndUtcDateTime != null)
                newPathmapStatus.CollectionEndUtcDateTime = collectionEndUtcDateTime.Value;

            _devicePathmapStatusRepository.Upsert(newPathmapStatus);

            // push log notification to Ops
            var opsUrl = TORTELIOUtility.GetProjectURL((int)DataManagerAPI.EnumItem.ProjectURL.Operations);
            var opsUploadLogUrl = opsUrl + "/Log?LogType=" + LogType.DevicePathmapUpdateActivity.ToString();

            // Runs after the upsert, so the status is already stored even if the post fails.
            TORTELIOUtility.PostUsingAPICall<object>(opsUploadLogUrl, statusUpdateRequestVM);
        }

        /// <summary>
        /// Schedules path-map collection for one operating window in the site's local time. Only
        /// eligible devices get through; otherwise it throws.
        /// </summary>
        public void GeneratePathMap(string deviceSerial)
        {
            // check for device eligibility
            Device device = new Device(deviceSerial);
            if (device.EligibleToGeneratePathmap())
            {
                Site site = device.GetSite();
                var siteSetting = site.GetSetting();

                DateTime startDateTime;
                DateTime endDateTime;

                DateTime currentDateTime = TimeZoneInfo.ConvertTime(DateTime.UtcNow, site.Timezone.OlsonTimeZoneToTimeZoneInfo());
                DateTime timeNow = TimeZoneInfo.ConvertTime(DateTime.UtcNow, site.Timezone.OlsonTimeZoneToTimeZoneInfo());
                int dayOfWeek = (int)TimeZoneInfo.ConvertTime(DateTime.UtcNow, site.Timezone.OlsonTimeZoneToTimeZoneInfo()).DayOfWeek;
                // Needs an operating-hour entry for today's weekday; FirstOrDefault returns null
                // if there is none, and the next line then throws.
                var todayOperatingHours = siteSetting.OperatingHour.Where(oh => oh.Day == dayOfWeek).FirstOrDefault();

                var closingTime = todayOperatingHours.EndTime;
                var openingTime = todayOperatingHours.StartTime;

                // Only whole hours are compared. Example with hours 09:00 to 21:00: at 15:40 the
                // hour 15 falls in the range.
                if (timeNow.Hour >= openingTime.Hour && timeNow.Hour <= closingTime.Hour)
                {
                    // Today's window is used only if more than four hours remain: 15 + 4 = 19 < 21
                    // picks today, while at 18:00, 22 is not below 21, so tomorrow is used.
                    if (timeNow.Hour + 4 < closingTime.Hour)
                    {
                        startDateTime = currentDateTime.Date + todayOperatingHours.StartTime.TimeOfDay;
                        endDateTime = currentDateTime.Date + todayOperatingHours.EndTime.TimeOfDay;
                    }
                    else
                    {
                        // The next day's window reuses today's start and end times, not that day's
                        // own entry.
                        startDateTime = currentDateTime.AddDays(1).Date + todayOperatingHours.StartTime.TimeOfDay;
                        endDateTime = currentDateTime.AddDays(1).Date + todayOperatingHours.EndTime.TimeOfDay;
                    }
                }
                else
                {
                    // Outside hours: at 22:00 the offset is 1 (tomorrow); at 07:00 it is 0, so
                    // today's window still lies ahead.
                    int dayOffset = timeNow.Hour > closingTime.Hour ? 1 : 0;
                    startDateTime = currentDateTime.AddDays(dayOffset).Date + todayOperatingHours.StartTime.TimeOfDay;
                    endDateTime = currentDateTime.AddDays(dayOffset).Date + todayOperatingHours.EndTime.TimeOfDay;
                }

                // push configuration job request
                var dateTimeRange = new { Startime = startDateTime.ToString("yyyy-MM-dd HH:mm:ss"), EndTime = endDateTime.ToString("yyyy-MM-dd HH:mm:ss") };
                // The window is sent as local-time strings in "yyyy-MM-dd HH:mm:ss" form, with a
                // new GUID identifying this collection.
                var configValues = new List<Object>() { new { CollectionId = Guid.NewGuid().ToString(), CollectionDateTimeRange = dateTimeRange } };

                // The response's Data is expected to carry the job request id as a Guid, which is
                // then cast directly.
                ResponseVM resp = _deviceConfigurationService.CreateConfigurationJobRequest(0, deviceSerial, "Datacollection.pathmap", configValues);

                // If the job fails or returns no id, nothing is recorded and no exception is
                // raised.
                if (resp.IsSuccessful && resp.Data != null)
                {
                    var configurationJobRequestId = (Guid)resp.Data;

                    var pathmapStatusUpdate = new DevicePathmapStatusUpdateRequestVM()
                    {
                        RequestId = configurationJobRequestId,
                        DeviceSerial = deviceSerial,
                        State = DevicePathmapUploadStatusEnum.Scheduled,
                        CreatedUtcDateTime = DateTime.UtcNow
                    };

                    // The stored collection window is converted back to UTC with the same site
                    // time zone that produced it.
                    var collectionStartUtcDateTime = TimeZoneInfo.ConvertTimeToUtc(startDateTime, site.Timezone.OlsonTimeZoneToTimeZoneInfo());
                    var collectionEndUtcDateTime = TimeZoneInfo.ConvertTimeToUtc(endDateTime, site.Timezone.OlsonTimeZoneToTimeZoneInfo());

                    // update pathmap status
                    UpsertPathmapStatus(pathmapStatusUpdate, collectionStartUtcDateTime, collectionEndUtcDateTime);
                }
            }
            else
            {
                // Raised whenever the device is not eligible, whatever the reason
                // EligibleToGeneratePathmap gives.
                throw new PathmapCollectioninProgressException();
            }
        }

        /// <summary>
        /// Overwrites the caller's allocation fields with the device's current company, branch and
        /// server before saving.
        /// </summary>
        public void AddRemark(DeviceRemarkVM deviceRemarkVM)
        {
            Device device = new Device(deviceRemarkVM.CompanySerial);
            deviceRemarkVM.CurrentAllocatedCompanyId = device.CompanyId;
            deviceRemarkVM.CurrentAllocatedBranchId = device.BranchId;
            // Guid.Parse throws for a server id that is not a GUID, before anything is stored; the
            // stored row keeps the original string.
            deviceRemarkVM.CurrentAllocatedServerGuid = Guid.Parse(device.ServerGuid);

            // UserId must be set, because reading .Value of an empty nullable throws.
            DeviceRemark deviceRemark = new DeviceRemark()
            {
                CompanySerial = deviceRemarkVM.CompanySerial,
                Remark = deviceRemarkVM.Remark,
                RemarkDateTime = deviceRemarkVM.RemarkDateTime,
                CurrentAllocatedCompanyId = deviceRemarkVM.CurrentAllocatedCompanyId,
                CurrentAllocatedBranchId = deviceRemarkVM.CurrentAllocatedBranchId,
                CurrentAllocatedServerGuid = device.ServerGuid,

                UserId = deviceRemarkVM.UserId.Value,
                UserType = deviceRemarkVM.UserType,
                RemarkType = deviceRemarkVM.RemarkType,
                IsInternal = deviceRemarkVM.IsInternal
            };

            _deviceRemarkRepository.Upsert(deviceRemark);
        }
    }
}
