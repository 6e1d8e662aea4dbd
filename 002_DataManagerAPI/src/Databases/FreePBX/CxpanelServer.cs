/*
 * Connection settings for a server. They include separate host and port pairs for the client and
 * the API, plus API credentials.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class CxpanelServer
    {
        public string Name { get; set; }
        public string AsteriskHost { get; set; }
        public string ClientHost { get; set; }
        public int ClientPort { get; set; }
        /// <summary>
        /// ClientUseSsl, ApiUseSsl, SyncWithUserman and CleanUnknownItems are ints rather than
        /// bools, so any integer value can be stored in them.
        /// </summary>
        public int ClientUseSsl { get; set; }
        public string ApiHost { get; set; }
        public int ApiPort { get; set; }
        public string ApiUsername { get; set; }
        public string ApiPassword { get; set; }
        public int ApiUseSsl { get; set; }
        public int SyncWithUserman { get; set; }
        public int CleanUnknownItems { get; set; }
    }
}
