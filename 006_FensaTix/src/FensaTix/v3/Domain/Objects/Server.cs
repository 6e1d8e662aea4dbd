/*
 * Finds a server by its GUID string in the central server control repository and copies its GUID,
 * name and address here, throwing when none matches.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository.CentralServerControl;
using FensaTix.Utility;
using System;
using System.Linq;

namespace FensaTix.v3.Domain.Objects
{
    public class Server
    {
        public string ServerGuid { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }

        public Server(string serverGuid)
        {
            var serverRepo = new CSC_FfserversRepository();
            // If several rows share the GUID, only the first is used.
            var serverInfo = serverRepo.GetWhere(w => w.ServerGuid == serverGuid).FirstOrDefault();
            if (serverInfo.IsNullOrEmpty()) { throw new Exception("Server not found"); }
            ServerGuid = serverInfo.ServerGuid;
            Name = serverInfo.ServerName;
            Address = serverInfo.ServerAddress;
        }
    }
}
