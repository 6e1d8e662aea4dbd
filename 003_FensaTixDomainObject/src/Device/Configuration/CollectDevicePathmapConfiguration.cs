using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.TORTELIOEnum;
using VelbeMex.Enums;

namespace FensaTix.DomainObject.Device.Configuration
{
    /// <summary>
    /// Handler for the pathmap collection key (Datacollection.pathmap): reads the state of the device's latest pathmap request.
    /// </summary>
    public class CollectDevicePathmapConfiguration : DeviceConfiguration
    {
        public CollectDevicePathmapConfiguration(Device device, string configKey) : base(device, configKey)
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
            using var db = new RetailCamControlPanelContext();
            // Null while the device has no pathmap request.
            int? state = db.DevicePathmapStatus.Where(w => w.DeviceSerial == Device.Serial)
                .OrderByDescending(o => o.UpdatedUtcDateTime)
                .Select(s => (int?)s.State)
                .FirstOrDefault();
            return (DevicePathmapUploadStatusEnum?)state;
        }

        public override string CreateMessage(DeviceConfigurationJobStatus status)
        {
            return "";
        }
    }
}
