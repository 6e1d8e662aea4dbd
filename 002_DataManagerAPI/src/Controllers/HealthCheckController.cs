/*
 * Exposes a POST action that starts a site health check by handing the request's parameters to a
 * process-manager service that runs a Python script. The request's type IDs and optional date
 * range become string lists, and the service is called once. The outcome is wrapped in a
 * ResponseVM: success with an empty message, or failure carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RestSharp;
using DataManagerAPI.ViewModels;
using System.Collections.Concurrent;
using DataManagerAPI.Service;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class HealthCheckController : ControllerBase
    {
        /// <summary>
        /// Created per controller instance in the constructor and used only by SiteHealthCheck.
        /// </summary>
        private readonly ProcessManagerService processManagerService;

        public HealthCheckController(RetailCamControlPanelContext ixroLinControlPanelContext)
        {
            this.processManagerService = new ProcessManagerService();
        }

        [HttpPost]
        public async Task<ResponseVM> SiteHealthCheck(DataInputVM dataToObtain)
        {
            try
            {
                PythonProcessDataType processtype = PythonProcessDataType.SiteHealthCheck;
                DataRetrievalLevel Granularity = dataToObtain.Type;
                // DataInterval is cast straight to the enum, so an out-of-range number passes
                // through as an undefined enum value rather than failing here.
                DataRetrievalInterval Interval = (DataRetrievalInterval)dataToObtain.DataInterval;
                string pythonName = "dbview_occupancy_health_check.py";

                List<string> typeIds = new List<string>();
                List<string> dates = new List<string>();

                if (!dataToObtain.TypeIds.IsNullOrEmpty())
                {
                    typeIds = dataToObtain.TypeIds;
                }

                // Dates are sent only when both ends are present, so the list holds either zero or
                // exactly two entries, start first; a start and end on the same day give two equal
                // strings.
                if (dataToObtain.StartDateTime.HasValue && dataToObtain.EndDateTime.HasValue)
                {
                    dates.Add(dataToObtain.StartDateTime.Value.ToString("yyyy-MM-dd"));
                    dates.Add(dataToObtain.EndDateTime.Value.ToString("yyyy-MM-dd"));
                }

                // Any exception thrown by this call is caught below and returned as a failure
                // ResponseVM instead of an HTTP error.
                processManagerService.Python3AnalyzeData(processtype, Granularity,
                            Interval, pythonName, typeIds, dates);

                return ResponseVM.CreateSuccess(string.Empty);
            }
            catch (Exception ex)
            {
                return ResponseVM.CreateFail(ex.Message);
            }

        }

    }
}
