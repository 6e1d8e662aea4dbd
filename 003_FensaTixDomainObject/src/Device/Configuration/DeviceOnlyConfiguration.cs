using FensaTix.TORTELIOEnum;

namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// A key whose setting the device alone holds: the control panel keeps no copy of it, so any value is taken and
    /// none is read back.
    /// </summary>
    public abstract class DeviceOnlyConfiguration : DeviceConfiguration
    {
        protected DeviceOnlyConfiguration(Device device, string configKey) : base(device, configKey)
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
            return null;
        }

        public override string CreateMessage(DeviceConfigurationJobStatus status)
        {
            return "";
        }
    }
}
