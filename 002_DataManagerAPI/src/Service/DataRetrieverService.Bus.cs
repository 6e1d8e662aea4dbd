using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.TimeseriesDB;
using DataManagerAPI.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// The fields and the member that the bus parts (BusEPSData: the export to the time-series store, WebApiCalls: the
    /// buses' VIN, odometer and speed data) use and that no other part holds.
    /// </summary>
    public partial class DataRetrieverService
    {
        /// <summary>
        /// The date GenerateBusEPSDataForDruid was asked to generate (null: none given).
        /// </summary>
        private DateTime? dateToGenerate;

        private TimeseriesDBContext _oPMInfluxDBContext;

        /// <summary>
        /// The time-series store, made on first use.
        /// </summary>
        private TimeseriesDBContext oPMInfluxDBContext => _oPMInfluxDBContext ??= new TimeseriesDBContext();

        /// <summary>
        /// The GPS and counting rows of the buses with these serials from the bus data API (Config.json's BusDataAPIUrl):
        /// [0] the GPS list and [1] the counting list as JSON, both in the order of the serials; empty when there is no
        /// serial, the API does not answer or it has neither of them.
        /// </summary>
        private string[] GetBusVinOdometerSpeedData(List<string> serials, List<Databases.DataManager.BranchCurrentLocalTimeInfo> lastItemsFromEachBranch)
        {
            if (serials == null || serials.Count == 0)
                return new string[0];

            var request = new RestRequest(Method.POST);
            request.AddJsonBody(JsonConvert.SerializeObject(new { serials }));
            IRestResponse response = new RestClient(Utility.GetThisServerDataManagerHostAddress("BusDataAPIUrl") + "GetBusVinOdometerSpeedData").Execute(request);
            if (!response.IsSuccessful)
                return new string[0];

            var answer = JObject.Parse(response.Content);
            var gps = answer["gps"] as JArray ?? new JArray();
            var counting = answer["counting"] as JArray ?? new JArray();
            if (gps.Count == 0 && counting.Count == 0)
                return new string[0];
            return new[] { gps.ToString(Formatting.None), counting.ToString(Formatting.None) };
        }
    }
}
