using FensaTix.TORTELIOEnum;

namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the offline SIM setting key (Raspicam.NewOfflineSimSetting).
    /// </summary>
    public class OfflineSimSettingConfiguration : DeviceConfiguration
    {
        public OfflineSimSettingConfiguration(Device device, string configKey) : base(device, configKey)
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
            // The device alone holds this setting: the control panel keeps no copy of it.
            return null;
        }

        public override string CreateMessage(DeviceConfigurationJobStatus status)
        {
            return "";
        }
    }
}
