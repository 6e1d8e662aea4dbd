namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the remote-access key through a fast reverse proxy (RemoteAccess.FastReverseProxy).
    /// </summary>
    public class FastReverseProxyRemoteAccessConfiguration : DeviceOnlyConfiguration
    {
        public FastReverseProxyRemoteAccessConfiguration(Device device, string configKey) : base(device, configKey)
        {
        }
    }
}
