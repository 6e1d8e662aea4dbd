namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the network bandwidth key (Network.Bandwidth).
    /// </summary>
    public class Bandwidth : DeviceOnlyConfiguration
    {
        public Bandwidth(Device device, string configKey) : base(device, configKey)
        {
        }
    }
}
