/*
 * Loads one device from the all-server device view by its company serial. It can tell whether a
 * new path map collection may start and gives the site the device is allocated to.
 */
using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using Microsoft.EntityFrameworkCore;
using VelbeMex.Enums;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// A device (counter) as the device list of every server shows it.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// The states of a path map collection that is still under way.
        /// </summary>
        private static readonly int[] PathmapInProgress =
        {
            (int)DevicePathmapUploadStatusEnum.Scheduled, (int)DevicePathmapUploadStatusEnum.RequestSent,
            (int)DevicePathmapUploadStatusEnum.RequestReceivedByDevice, (int)DevicePathmapUploadStatusEnum.CollectingPathmap,
        };

        public string Serial { get; set; }
        public string CompanySerial { get; set; }
        public string Name { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public string Firmware { get; set; }
        public string PatchVersion { get; set; }

        /// <summary>
        /// Reads the view without tracking, since the values are only copied, and takes the first
        /// row with this company serial. Throws when there is none.
        /// </summary>
        public Device(string companySerial)
        {
            using var db = new RetailCamControlPanelContext();
            AllServerDeviceView device = db.AllServerDeviceView.AsNoTracking().FirstOrDefault(w => w.CompanySerial == companySerial);
            if (device == null) { throw new Exception("Device not found"); }
            Serial = device.Serial;
            CompanySerial = device.CompanySerial;
            Name = device.CameraName;
            ServerGuid = device.ServerGuid;
            CompanyId = device.CompanyId;
            BranchId = device.BranchId;
            Firmware = device.CameraFirmwareVersion;
            PatchVersion = device.PatchVersion;
        }

        /// <summary>
        /// True unless the device's last path map collection is still under way.
        /// </summary>
        public bool EligibleToGeneratePathmap()
        {
            // Only the most recently updated status row of the device decides.
            DevicePathmapStatus status = new DevicePathmapStatusRepository().GetWhere(w => w.DeviceSerial == CompanySerial)
                .OrderByDescending(o => o.UpdatedUtcDateTime).FirstOrDefault();
            // A device with no status row may generate a path map. One whose last state is
            // Scheduled, RequestSent, RequestReceivedByDevice or CollectingPathmap may not, and
            // any other state allows it.
            return status == null || !PathmapInProgress.Contains(status.State);
        }

        /// <summary>
        /// The site is looked up by the device's server guid and branch id.
        /// </summary>
        public Site GetSite()
        {
            return new Site(ServerGuid, BranchId);
        }
    }
}
