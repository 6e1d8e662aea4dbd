using System;
using System.Linq;
using BAMCIS.PrestoClient;
using BAMCIS.PrestoClient.Model.Statement;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HelperUtility = DataManagerAPI.Helpers.Utility;

namespace DataManagerAPI.Helper
{
    /// <summary>
    /// Runs SQL on the Presto coordinator of Config.json's PrestoHost and PrestoPort.
    /// </summary>
    public static class PrestoHelper
    {
        /// <summary>
        /// Runs the statement; on success Message is JSON {"data": ...}: every row (asList) or the first row only, each
        /// row an object keyed by column name, with "columns" (names in order) added when withColumns. A failure gives
        /// IsSuccessful false with Presto's message.
        /// </summary>
        public static MethodResponse QueryPrestoDB(string sql, bool asList, bool withColumns)
        {
            var response = new MethodResponse();
            try
            {
                var sessionConfig = new PrestoClientSessionConfig("hive", "default")
                {
                    Host = HelperUtility.GetThisServerDataManagerHostAddress("PrestoHost"),
                    Port = int.Parse(HelperUtility.GetThisServerDataManagerHostAddress("PrestoPort"))
                };
                ExecuteQueryV1Response queryResponse = new PrestodbClient(sessionConfig).ExecuteQueryV1(new ExecuteQueryV1Request(sql)).GetAwaiter().GetResult();
                JObject result = JObject.Parse(queryResponse.DataToJson() ?? "{\"data\":[]}");
                if (!asList)
                {
                    result["data"] = result["data"].FirstOrDefault() ?? JValue.CreateNull();
                }
                if (withColumns)
                {
                    result["columns"] = new JArray(queryResponse.Columns.Select(c => c.Name));
                }
                response.IsSuccessful = true;
                response.Message = result.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.IsSuccess = false;
                response.ErrorMessage = ex.Message;
                response.Error = ex.GetType().Name;
            }
            return response;
        }
    }
}
