namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the camera privacy-mode key (Raspicam.PrivacyMode).
    /// </summary>
    public class PrivacyMode : DeviceOnlyConfiguration
    {
        public PrivacyMode(Device device, string configKey) : base(device, configKey)
        {
        }
    }
}
