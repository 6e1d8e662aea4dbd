using FensaTix.TORTELIOEnum;

namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// One configuration key of a device; DeviceConfigurationFactory picks the handler for the key.
    /// </summary>
    public abstract class DeviceConfiguration
    {
        public Device Device { get; }
        public string ConfigKey { get; }

        protected DeviceConfiguration(Device device, string configKey)
        {
            Device = device;
            ConfigKey = configKey;
        }

        public abstract bool Validate();

        public abstract void SaveConfigurationValue(string configValue);

        /// <summary>
        /// The value the control panel holds for this key of the device.
        /// </summary>
        public abstract object GetConfigurationValue();

        public abstract string CreateMessage(DeviceConfigurationJobStatus status);
    }
}
