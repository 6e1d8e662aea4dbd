/*
 * Runs SQL queries against a Presto endpoint set up for Pulsar and turns the first column of each
 * result row into a typed list. The constructor takes the host from settings fetched from a
 * central server and the port from local settings, then builds one client that every query reuses.
 * GetListFromQueryOldAsync sends each query through GetQueryReponse and then converts the rows.
 */
using AutoMapper;
using BAMCIS.PrestoClient;
using BAMCIS.PrestoClient.Interfaces;
using BAMCIS.PrestoClient.Model;
using BAMCIS.PrestoClient.Model.Statement;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace DataManagerAPI.Service
{
    public class PrestoService
    {

        private readonly IPrestoClient Client;
        public PrestoService()
        {
            PulsarServerIPVM PulsarServerIP = Utility.GetConfigFromCentralServer<PulsarServerIPVM>("RetailCamModuleURL", "api/action/getsystemsettings?key=PulsarServerAddress");

            var host = PulsarServerIP.BackendServerChannel.PulsarInterface.HostAddress;
            // int.Parse throws if the configured port is missing or not an integer, so
            // construction fails.
            var port = int.Parse(Utility.GetThisServerDataManagerHostAddress("PrestoPort"));
            var sessionConfig = new PrestoClientSessionConfig("pulsar", "public/default")
            {
                Host = host,
                Port = port
            };

            Client = new PrestodbClient(sessionConfig);
        }


        private async Task<ExecuteQueryV1Response> GetQueryReponse(string query,Dictionary<string,object> sqlParameters = null)
        {
            var Request = new ExecuteQueryV1Request(query);
            // A null or empty dictionary leaves Options unset; otherwise each value is sent as its
            // ToString() text.
            if(sqlParameters != null && sqlParameters.Count > 0)
            {
                Request.Options = new QueryOptions()
                {
                    Properties = sqlParameters.ToDictionary(x => x.Key, x => x.Value.ToString())
                };
            }
            var QueryResponse = await Client.ExecuteQueryV1(Request);
            return QueryResponse;
        }
        public async Task<List<T>> GetListFromQueryOldAsync<T>(string query, Dictionary<string, object> sqlParameters = null)
        {
            var result = new List<T>();
            var queryResponse = await GetQueryReponse(query, sqlParameters);
            // Only column 0 of each row is kept, and those values are converted into a list of
            // strings.
            var ParseDynamicToString = queryResponse.Data.Select(x => x[0]).ParseTo<List<string>>();
            // String results are taken as they are; any other T expects each string to be text
            // that Deserialize turns into a T.
            if (typeof(T) == typeof(string))
                result = ParseDynamicToString.ParseTo<List<T>>();
            else
                result = ParseDynamicToString.Select(x => x.Deserialize<T>()).ToList();


            return result;
        }
    }
}
