/*
 * Looks up named values in the control panel's system settings table and turns them into service
 * endpoints and credentials. Every getter reads through GetRCCPSystemSetting, which opens a fresh
 * context on each call. Several getters read a key ending in _Local when IsLocalDebug reports
 * true. Every method catches its own exceptions, so callers get a default, empty or null value
 * instead of an error, and no state is kept between calls.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using System;
using System.Linq;

using static DataManagerAPI.Helpers.Utility;

namespace DataManagerAPI.Service
{
    public class SystemSettingService
    {
        public static string GetRCCPSystemSetting(string Key)
        {
            string ReturnValue = "";

            try
            {
                using RetailCamControlPanelContext db = new RetailCamControlPanelContext();
                // FirstOrDefault on the projected string gives null when no row has this
                // SettingName. If the database step throws, the empty string set above is returned
                // instead.
                ReturnValue = db.SystemSettings.Where(w => w.SettingName == Key).Select(s => s.SettingValue).FirstOrDefault();
            }
            catch (Exception)
            {
            }

            return ReturnValue;
        }

        public static string GetTurniloServerUrl()
        {
            string ReturnValue = "";
            try
            {
                ReturnValue = IsLocalDebug() ? GetRCCPSystemSetting("TurniloServerUrl_Local") : GetRCCPSystemSetting("TurniloServerUrl");
            }
            catch (Exception)
            {
            }

            return ReturnValue;
        }

        public static string GetPlywoodServerUrl()
        {
            string ReturnValue = "";
            try
            {
                // With a stored Turnilo base U, the result is U + "/plywood", and a trailing slash
                // on U gives a double slash. A null lookup is treated as empty by concatenation,
                // which leaves just "/plywood".
                ReturnValue = GetTurniloServerUrl() + "/plywood";
            }
            catch (Exception)
            {
            }

            return ReturnValue;
        }

        public static string GetDruidServerUrl()
        {
            string ReturnValue = "";
            try
            {
                ReturnValue = GetRCCPSystemSetting("DruidServerURL");
            }
            catch (Exception)
            {
            }

            return ReturnValue;
        }

        public static string GetPulsarInterfaceUrl()
        {
            // This fixed default stays in place in local debug, when the IsNotNullOrEmpty check
            // fails, and when parsing throws.
            string ReturnValue = "pulsar://192.168.3.3:6650";

            try
            {
                if (!IsLocalDebug())
                {
                    string PulsarSetting = GetRCCPSystemSetting("PulsarServerAddress");

                    if (PulsarSetting.IsNotNullOrEmpty())
                    {
                        var PulsarServerAddress = PulsarSetting.Deserialize<PulsarServerAddress>();
                        PulsarInterface pulsarInterface = PulsarServerAddress.BackendServerChannel.PulsarInterface;

                        string pulPrefix = pulsarInterface.NeedSecure ? "pulsar+ssl://" : "pulsar://";
                        ReturnValue = pulPrefix + pulsarInterface.HostAddress + ":" + pulsarInterface.Port;
                    }
                }
            }
            catch (Exception)
            {
            }

            return ReturnValue;
        }

        public static string GetKafkaServerUrl()
        {
            // This default stays only in local debug or after an exception. Otherwise the stored
            // value replaces it as read, even if it is null or empty.
            string returnValue = "192.168.3.2:9092";

            try
            {
                // This write runs on every call and the next one on every non-local call, and both
                // append under the Kafka folder.
                WriteLogs("!Utility.IsLocalDebug() : " + (!IsLocalDebug()).ToString(), @"Kafka\", "islocaldebug.txt", true);
                
                if (!IsLocalDebug())
                {
                    var data = GetRCCPSystemSetting("KafkaServerUrl");
                    WriteLogs("KafkaServerUrl : " + data, @"Kafka\", "kafkaserverurl.txt", true);
                    returnValue = data;
                }
            }
            catch (Exception)
            {
            }

            return returnValue;
        }

        public static UrlAccessVM GetAirflowDetails()
        {
            // This empty instance is returned only if an exception occurs, for example when the
            // stored text is not valid JSON for UrlAccessVM. An empty setting gives null instead.
            UrlAccessVM _Url = new UrlAccessVM();

            try
            {
                string _AirflowDetailsValue = "";

                _AirflowDetailsValue = IsLocalDebug() ? GetRCCPSystemSetting("AirflowDetails_Local") : GetRCCPSystemSetting("AirflowDetails");

                _Url = !string.IsNullOrEmpty(_AirflowDetailsValue) ? JsonConvert.DeserializeObject<UrlAccessVM>(_AirflowDetailsValue) : null;
            }
            catch (Exception)
            {
            }

            return _Url;
        }

        public static string GetDruidServerAccessToken()
        {
            string ReturnValue = "";

            try
            {
                ReturnValue = IsLocalDebug() ? GetRCCPSystemSetting("DruidServer_AccessToken_Local") : GetRCCPSystemSetting("DruidServer_AccessToken");
            }
            catch (Exception)
            {
            }

            return ReturnValue;
        }

        public static string GetGraphqlServerURL()
        {
            string ReturnValue = "";

            try
            {
                ReturnValue = IsLocalDebug() ? GetRCCPSystemSetting("GraphqlServerURL_Local") : GetRCCPSystemSetting("GraphqlServerURL");
            }
            catch (Exception)
            {
            }

            return ReturnValue;
        }

        public static string GetTBServerUrl()
        {
            string ReturnValue = "";
            try
            {
                ReturnValue = GetRCCPSystemSetting("ThingsBoard");
            }
            catch (Exception ex)
            {
                // Failures go to one log file per UTC day.
                WriteLogs(ConvertModelToString(ex, false), @"ErrorLogs\", "GetTBServerUrl-" + DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log", true);
            }

            return ReturnValue;
        }

        public static string GetCubeJsUrl()
        {
            string ReturnValue = "";
            try
            {
                // The suffix has no leading slash, so a stored base B/ gives B/api/v1/load.
                ReturnValue = GetRCCPSystemSetting("CubeJsURL") + "api/v1/load";
            }
            catch (Exception ex)
            {
                WriteLogs(ConvertModelToString(ex, false), @"ErrorLogs\", "GetCubeJsUrl-" + DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log", true);
            }

            return ReturnValue;
        }
    }
}
