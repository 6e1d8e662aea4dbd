using System;
using DataManagerAPI.EnumItem;
using Newtonsoft.Json;
using RestSharp;

namespace FensaTix.Utility
{
    /// <summary>
    /// Calls to the Odoo bridge, the web API in front of the ERP (Config.json's OdooWebAPIUrl).
    /// </summary>
    public partial class OdooUtility
    {
        /// <summary>
        /// Calls the bridge's route (e.g. "api/odoo/GetManufacturingBomList?...") and gives the answer's body, the JSON
        /// text of an ApiResponse.
        /// </summary>
        public static object CallWebApi(string route, Method method, object payload)
        {
            var request = new RestRequest(method);
            if (payload != null)
            {
                request.AddParameter("application/json", JsonConvert.SerializeObject(payload), ParameterType.RequestBody);
            }
            IRestResponse response = new RestClient(TORTELIOUtility.GetProjectURL((int)ProjectURL.OdooWebAPI).TrimEnd('/') + "/" + route).Execute(request);
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                throw new Exception("Odoo bridge " + route + " failed: " + response.ErrorMessage);
            }
            return response.Content;
        }
    }
}
