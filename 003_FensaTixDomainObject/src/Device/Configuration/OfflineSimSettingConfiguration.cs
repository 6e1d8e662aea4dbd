namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the offline SIM setting key (Raspicam.NewOfflineSimSetting).
    /// </summary>
    public class OfflineSimSettingConfiguration : DeviceOnlyConfiguration
    {
        public OfflineSimSettingConfiguration(Device device, string configKey) : base(device, configKey)
        {
        }
    }
}
