using System;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using RestSharp;

namespace DataManagerAPI.Databases
{
    /// <summary>
    /// Plywood (the Turnilo query server) as a query back-end, beside dbiDruid and dbiMysql.
    /// </summary>
    public class dbiPlywood
    {
        /// <summary>
        /// Posts the payload's query to Plywood; like the other back-ends, a thrown error becomes a failed result.
        /// </summary>
        public static QueryResultVM PlywoodQueryData(ExportAPIPayload payload, AccessToken token)
        {
            var result = new QueryResultVM(false, "", "");
            try
            {
                var client = new RestClient(SystemSettingService.GetPlywoodServerUrl());
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("application/json", payload.QueryPayload, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);

                result.IsSuccessful = (response.StatusCode == System.Net.HttpStatusCode.OK);
                result.ResultData = response.Content;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = Utility.ConvertModelToString(ex, false);
            }
            return result;
        }
    }
}
