/*
 * Builds a new Server object for the given server GUID on every call.
 */
using FensaTix.v3.Domain.Objects;

namespace FensaTix.v3.Domain.Services
{
    public class ServerManager
    {
        public Server GetServer(string serverGuid)
        {
            return new Server(serverGuid);
        }
    }
}
