using FensaTix.TORTELIOEnum;

namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the remote-access key through a fast reverse proxy (RemoteAccess.FastReverseProxy).
    /// </summary>
    public class FastReverseProxyRemoteAccessConfiguration : DeviceConfiguration
    {
        public FastReverseProxyRemoteAccessConfiguration(Device device, string configKey) : base(device, configKey)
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
