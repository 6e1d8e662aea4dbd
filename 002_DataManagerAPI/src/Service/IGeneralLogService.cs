/*
 * Declares asynchronous logging operations that record an entry of a given LogType, either
 * directly or to a named Kafka topic, each returning a bool task.
 */
using DataManagerAPI.EnumItem;
using DataManagerAPI.Services;

using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using DataManagerAPI.ViewModels;
using Microsoft.Extensions.Configuration;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.Databases.RetailCamControlPanel;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Extensions.Hosting;
using System.Web.Http.Routing;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace DataManagerAPI.Service
{
    public interface IGeneralLogService
    {
        /// <summary>
        /// The three overloads differ only in how the calling route is identified: plain controller
        /// and action names, Web API route data, or an ASP.NET Core action descriptor.
        /// </summary>
        Task<bool> CreateLog(LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", string controllerName = "", string actionName = "");
        Task<bool> CreateLog(LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", IHttpRouteData routeData = null);
        Task<bool> CreateLog(LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", ControllerActionDescriptor routeData = null);
        
        /// <summary>
        /// Takes a topic and an already serialized payload string instead of the separate log
        /// fields the other methods accept.
        /// </summary>
        Task<bool> CreateJob(string myTopic, string rawLogPayload);

        /// <summary>
        /// Mirrors the three CreateLog overloads, with the target topic added as the first
        /// parameter.
        /// </summary>
        Task<bool> CreateLogKafka(string topic, LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", string controllerName = "", string actionName = "");
        Task<bool> CreateLogKafka(string topic,LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", IHttpRouteData routeData = null);

        Task<bool> CreateLogKafka(string topic, LogType logType, int source = 0, string action = "", string actionDetails = "", string message = "", ControllerActionDescriptor routeData = null);
    }


}
