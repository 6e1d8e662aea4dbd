/*
 * Keeps the mobile devices that push notifications reach, keyed by email address and device id:
 * registering adds a row for the pair or, when one exists, refreshes its app id and update time,
 * and unregistering deletes every row matching the pair.
 */
using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// The mobile devices of the users, which push notifications reach.
    /// </summary>
    public class UserManager
    {
        private readonly UserDevicesRepository _userDevicesRepository = new UserDevicesRepository();

        public void RegisterUserDevice(UserDeviceVM userDeviceVM)
        {
            UserDevices device = _userDevicesRepository.GetOne(w => w.EmailAddress == userDeviceVM.EmailAddress && w.DeviceId == userDeviceVM.DeviceId);
            // A first registration stamps both times with UTC now; a later one keeps
            // CreatedDateTime and moves only UpdatedDateTime.
            if (device == null)
            {
                _userDevicesRepository.Create(new UserDevices
                {
                    EmailAddress = userDeviceVM.EmailAddress,
                    DeviceId = userDeviceVM.DeviceId,
                    MobileAppId = userDeviceVM.MobileAppId,
                    CreatedDateTime = DateTime.UtcNow,
                    UpdatedDateTime = DateTime.UtcNow
                });
            }
            else
            {
                device.MobileAppId = userDeviceVM.MobileAppId;
                device.UpdatedDateTime = DateTime.UtcNow;
                _userDevicesRepository.Update(device);
            }
        }

        public void UnregisterUserDevice(UserDeviceVM userDeviceVM)
        {
            // Deleting all matches rather than one also clears duplicates; an unknown pair finds
            // no rows.
            _userDevicesRepository.DeleteRange(_userDevicesRepository.GetWhere(w => w.EmailAddress == userDeviceVM.EmailAddress && w.DeviceId == userDeviceVM.DeviceId));
        }
    }
}
