using FensaTix.TORTELIOEnum;

namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the network bandwidth key (Network.Bandwidth).
    /// </summary>
    public class Bandwidth : DeviceConfiguration
    {
        public Bandwidth(Device device, string configKey) : base(device, configKey)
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
