/*
 * Maps a configuration key to the DeviceConfiguration subclass that handles it, handing each new
 * object the device and the key as given. Keys outside the nine listed ones are rejected with an
 * InvalidTypeException that carries the key.
 */
using System;
using FensaTix.TORTELIOException;

namespace FensaTix.DomainObject.Device.Configuration.Factory
{
    public static class DeviceConfigurationFactory
    {
        public static DeviceConfiguration CreateInstance(Device device, string configKey, string configValue = null)
        {
            // Matching ignores case and surrounding spaces, so " Network.Bandwidth " selects
            // Bandwidth, but the untrimmed key is what gets passed on; a null key throws before
            // any case is tried.
            switch (configKey.Trim().ToLower())
            {
                case "network.bandwidth":
                    return new Bandwidth(device, configKey);

                case "wificounting.isssidvisible":
                    return new SSID(device, configKey);

                case "raspicam.privacymode":
                    return new PrivacyMode(device, configKey);

                case "remoteaccess.goteleport":
                    return new RemoteAccessDeviceConfiguration(device, configKey);

                case "remoteaccess.fastreverseproxy":
                    return new FastReverseProxyRemoteAccessConfiguration(device, configKey);

                case "raspicam.newofflinesimsetting":
                    return new OfflineSimSettingConfiguration(device, configKey);

                // Only the two wificounting keys forward configValue; every other case drops it.
                case "wificounting.wificounting":
                    return new WifiCountingConfiguration(device, configKey, configValue);

                case "wificounting.wifimodule":
                    return new WifiModuleConfiguration(device, configKey, configValue);

                case "datacollection.pathmap":
                    return new CollectDevicePathmapConfiguration(device, configKey);

                default:
                    throw new InvalidTypeException("Config key not valid", configKey);
            }
        }
    }
}
