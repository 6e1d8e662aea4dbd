/*
 * Handles the wificounting device setting. The constructor may read a number from a JSON array,
 * but GetConfigurationValue does not use it: it loads the camera record by the device serial and
 * reports its IsWifiDisabled flag. Validate accepts everything, saving does nothing and messages
 * are empty.
 */
using System.Collections.Generic;
using System.Linq;
using FensaTix.Database;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.TORTELIOEnum;
using FensaTix.TORTELIOException;
using FensaTix.Repository;
using FensaTix.Utility;
using Newtonsoft.Json;

namespace FensaTix.DomainObject.Device.Configuration
{
    public class WifiCountingConfiguration : DeviceConfiguration
    {
        private bool isWifiDisabled;
        private long wifiCounting;
        private readonly FfcameraRepository _ffcameraRepository = new FfcameraRepository();

        public WifiCountingConfiguration(Device device, string configKey, string configValue) : base(device, configKey)
        {
            if (configValue != null)
            {
                // The value must be a JSON array; the first element's Wificounting is kept, so
                // [{"Wificounting":3}] gives 3, while [] makes FirstOrDefault return null and the
                // property access throw.
                wifiCounting = JsonConvert.DeserializeObject<List<WifiCountingConfigValue>>(configValue)
                    .FirstOrDefault().Wificounting;
            }
        }

        private class WifiCountingConfigValue
        {
            public long Wificounting { get; set; }

            /// <summary>
            /// Newtonsoft builds each element through this constructor, matching the JSON property
            /// to the parameter name.
            /// </summary>
            public WifiCountingConfigValue(long wificounting)
            {
                Wificounting = wificounting;
            }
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
            // A null lookup result would make the next line throw.
            Ffcameras device = _ffcameraRepository.GetOneByCompanySerial(Device.Serial);

            // The flag is stored in isWifiDisabled and also returned, boxed as object.
            return isWifiDisabled = device.IsWifiDisabled;
        }

        public override string CreateMessage(DeviceConfigurationJobStatus status)
        {
            {
                return "";
            }
        }

        private class Params
        {
            public bool isWifiDisabled { get; set; }
        }
    }
}
