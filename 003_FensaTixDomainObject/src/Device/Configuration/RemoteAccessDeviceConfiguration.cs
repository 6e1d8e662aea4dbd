namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the remote-access key through Teleport (RemoteAccess.Goteleport).
    /// </summary>
    public class RemoteAccessDeviceConfiguration : DeviceOnlyConfiguration
    {
        public RemoteAccessDeviceConfiguration(Device device, string configKey) : base(device, configKey)
        {
        }
    }
}
