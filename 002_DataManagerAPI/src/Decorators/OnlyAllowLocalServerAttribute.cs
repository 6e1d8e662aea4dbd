/*
 * Action filter that lets an action run only when the caller's remote IP equals this server's
 * configured Data Manager address. The address comes from a local or a normal config key,
 * depending on whether local debug is on. Any other caller is logged and redirected to that
 * configured address.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using DataManagerAPI.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using DataManagerAPI.EnumItem;
using System.IO;

namespace DataManagerAPI.Decorators
{
    public class OnlyAllowLocalServerAttribute : ActionFilterAttribute
    {
        public OnlyAllowLocalServerAttribute()
        { }

        /// <summary>
        /// Runs before the action. Leaving context.Result unset lets the action proceed, while
        /// setting it stops the action from running.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            string serverIp;
            // In local debug the local key is read with no request host; otherwise the request's
            // Host value is passed along with the key.
            if (Utility.IsLocalDebug()) {
                serverIp = Utility.GetThisServerDataManagerHostAddress("Data_Manager_API_Server_IP_Local", null);
            } else {
                serverIp = Utility.GetThisServerDataManagerHostAddress("Data_Manager_API_Server_IP", context.HttpContext.Request.Host.Value);
            }

            var setServerIp = serverIp.ToLower().Replace("http://", "").Replace("https://", "").Replace("/dataapi", "");
            if (setServerIp.Equals("::1")) {
                setServerIp = "::1";
            }
            else if (setServerIp.Contains(":")) {
                setServerIp = setServerIp.Split(":")[0];
            }

            var remoteIp = context.HttpContext.Connection.RemoteIpAddress.ToString();
            // Plain string equality, so the two addresses must be written identically.
            Boolean allow = remoteIp == setServerIp;
            if (!allow) {
                var content = String.Format(
                    "RemoteIP: {0}\nConfig.JSON > Data_Manager_API_Server_IP: {1}\nSourceUrl: {2}{3}", 
                    remoteIp.ToString(),
                    setServerIp, 
                    context.HttpContext.Request.Host, 
                    context.HttpContext.Request.Path
                );

                // Each rejection writes its own log file, named with the UTC time to the second.
                Utility.WriteLogs(content, "ErrorLogs\\", "OnlyAllowLocalServerAttribute-" + DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss") + ".log", true);
                // The redirect target is the configured value as read, with scheme and path
                // included.
                context.Result = new RedirectResult(serverIp);
            }
        }
    }
}
