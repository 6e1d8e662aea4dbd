/*
 * Handles the wifimodule device setting in the same shape as the wificounting one. An optional
 * JSON array given to the constructor sets wifiModule, yet the reported value always comes fresh
 * from the camera record found by serial, namely its IsWifiModuleDisabled flag. Every value
 * validates, saves are ignored and status messages are empty strings.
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
    public class WifiModuleConfiguration : DeviceConfiguration
    {
        private bool isWifiModuleDisabled;
        private long wifiModule;
        private readonly FfcameraRepository _ffcameraRepository = new FfcameraRepository();

        public WifiModuleConfiguration(Device device, string configKey, string configValue) : base(device, configKey)
        {
            if (configValue != null)
            {
                // The first array element supplies Wifimodule, so [{"Wifimodule":1}] gives 1; an
                // empty array leaves FirstOrDefault null and throws here.
                wifiModule = JsonConvert.DeserializeObject<List<WifiModuleConfigValue>>(configValue)
                    .FirstOrDefault().Wifimodule;
            }
        }

        private class WifiModuleConfigValue
        {
            public long Wifimodule { get; set; }

            public WifiModuleConfigValue(long wifimodule)
            {
                Wifimodule = wifimodule;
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
            // Each call queries the repository again, so the result tracks the stored record
            // rather than the constructor input.
            Ffcameras device = _ffcameraRepository.GetOneByCompanySerial(Device.Serial);

            return isWifiModuleDisabled = device.IsWifiModuleDisabled;
        }

        public override string CreateMessage(DeviceConfigurationJobStatus status)
        {
            {
                return "";
            }
        }

        private class Params
        {
            public bool isWifiModuleDisabled { get; set; }
        }
    }
}
