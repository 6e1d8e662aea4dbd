/*
 * Reports the SSID visibility flag of the device's stored camera record, found by company serial;
 * validation always passes, saving does nothing and the job message is empty.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.TORTELIOEnum;

namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the wireless SSID visibility key (Wificounting.IsSSIDVisible): reads the flag from the stored camera record.
    /// </summary>
    public class SSID : DeviceConfiguration
    {
        /// <summary>
        /// Each handler instance creates its own repository.
        /// </summary>
        private readonly FfcameraRepository _ffcameraRepository = new FfcameraRepository();

        public SSID(Device device, string configKey) : base(device, configKey)
        {
        }

        public override bool Validate()
        {
            return true;
        }

        public override void SaveConfigurationValue(string configValue)
        {
        }

        public override object GetConfigurationValue()
        {
            // Device.Serial holds the company serial, so the lookup goes by CompanySerial rather
            // than by a camera id.
            Ffcameras device = _ffcameraRepository.GetOneByCompanySerial(Device.Serial);

            return device.IsSsidvisible;
        }

        public override string CreateMessage(DeviceConfigurationJobStatus status)
        {
            return "";
        }
    }
}
