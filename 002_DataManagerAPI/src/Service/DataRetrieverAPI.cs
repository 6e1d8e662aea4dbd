using System.Collections.Generic;
using System.Threading.Tasks;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using RestSharp;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// The calls of the data retriever's bus jobs on the bus data API (Config.json's BusDataAPIUrl).
    /// </summary>
    public static class DataRetrieverAPI
    {
        /// <summary>
        /// Posts the ticket sales rows for their station counting values; the API's answer (Data: the rows it
        /// counted), or a failure when it does not answer.
        /// </summary>
        public static Task<ResponseVM> GetStationCountingValues(List<BusTicketSalesDatas> busData)
        {
            return Task.Run(() => Post("GetStationCountingValues", busData));
        }

        /// <summary>
        /// Posts the ticket sales rows to the cameras (the URL parameters, when given, follow the route); the API's
        /// answer, or a failure when it does not answer.
        /// </summary>
        public static ResponseVM PostToCamera(string[] reqUrlParams, List<BusTicketSalesDatas> busData)
        {
            return Post("PostToCamera" + (reqUrlParams == null ? "" : "/" + string.Join("/", reqUrlParams)), busData);
        }

        private static ResponseVM Post(string route, object body)
        {
            var request = new RestRequest(Method.POST);
            request.AddJsonBody(JsonConvert.SerializeObject(body));
            IRestResponse response = new RestClient(Utility.GetThisServerDataManagerHostAddress("BusDataAPIUrl") + route).Execute(request);
            if (!response.IsSuccessful)
                return new ResponseVM(null, false, response.ErrorMessage ?? response.Content);
            return JsonConvert.DeserializeObject<ResponseVM>(response.Content);
        }
    }
}
