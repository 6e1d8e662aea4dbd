/*
 * Runs queries against two backends and wraps each outcome in one result object. QueryResultVM
 * carries a success flag, the returned text and an error message. DatabaseInterface declares a
 * single QueryData entry point, which dbiDruid and dbiMysql implement. dbiDruid posts the query
 * over HTTP to a Druid server whose address and access token come from SystemSettingService, and
 * it also offers DruidQueryData for native JSON queries. dbiMysql opens a connection per call,
 * reads every row into a column-name map and serializes the rows to a JSON array. Exceptions are
 * caught inside each method and reported through the result rather than thrown.
 */
using System;
using System.Collections.Generic;
using RestSharp;

using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Databases
{
    public class QueryResultVM
    {
        /// <summary>
        /// These initial values are overwritten by the constructor, whose defaults are the same, so
        /// an object built with no arguments reports success with empty text.
        /// </summary>
        public bool IsSuccessful { get; set; } = true;
        public string ResultData { get; set; } = "";
        public string ErrorMessage { get; set; } = "";

        public QueryResultVM(bool aIsSuccessful = true, string aResult = "", string aErrorMessage = "")
        {
            IsSuccessful = aIsSuccessful;
            ResultData = aResult;
            ErrorMessage = aErrorMessage;
        }

        public static QueryResultVM CreateSuccess(string aResult)
        {
            return new QueryResultVM(true, aResult, "");
        }

        /// <summary>
        /// The failed form leaves ResultData empty, so a caller that sees IsSuccessful false should
        /// read ErrorMessage.
        /// </summary>
        public static QueryResultVM CreateFail(string aErrorMessage)
        {
            return new QueryResultVM(false, "", aErrorMessage);
        }
    }

    public abstract class DatabaseInterface
    {
        public abstract QueryResultVM QueryData(string SQLQuery);
    }

    public class dbiDruid : DatabaseInterface
    {
        public override QueryResultVM QueryData(string SQLQuery)
        {
            // The result starts as a failure, so if anything below throws, the caller still gets
            // IsSuccessful false.
            var result = new QueryResultVM(false, "", "");
            try
            {
                // The configured server URL is joined by plain concatenation, so it must end with
                // a slash for the path to come out right.
                var client = new RestClient(SystemSettingService.GetDruidServerUrl() + "druid/v2/sql/");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);

                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("Accept", "application/json");
                request.AddHeader("Authorization", "Basic " + SystemSettingService.GetDruidServerAccessToken());
                // The SQL goes into a hand-built JSON string with only double quotes escaped; for
                // example SELECT "a" becomes {"query":"SELECT \"a\""}.
                request.AddParameter("application/json", "{\"query\":\"" + SQLQuery.Replace("\"", "\\\"") + "\"}", ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);

                // Only HTTP 200 counts as success. For any other status the response body is still
                // stored in ResultData and ErrorMessage stays empty, so the server's error text is
                // found in ResultData.
                result.IsSuccessful = (response.StatusCode == System.Net.HttpStatusCode.OK);
                result.ResultData = response.Content;
            }
            catch (Exception ex)
            {
                // Exception details are written to a log file named with the UTC time to the
                // second, and a serialized form of the exception is returned in ErrorMessage.
                Utility.WriteLogs(ex.GetExceptionDetails(), "ErrorLogs\\", "QueryDruid-Exception-" + DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss") + ".log", true);
                result.ErrorMessage = Utility.ConvertModelToString(ex, false);
            }
            return result;
        }

        /// <summary>
        /// Unlike QueryData, this takes an already formed native Druid JSON query and sends it
        /// unchanged to the druid/v2/ endpoint. It is not part of DatabaseInterface, so the caller
        /// needs a dbiDruid reference to use it.
        /// </summary>
        public QueryResultVM DruidQueryData(string DruidQuery)
        {
            var result = new QueryResultVM(false, "", "");
            try
            {
                var client = new RestClient(SystemSettingService.GetDruidServerUrl() + "druid/v2/");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);

                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("Accept", "application/json");
                request.AddHeader("Authorization", "Basic " + SystemSettingService.GetDruidServerAccessToken());
                request.AddParameter("application/json", DruidQuery, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);

                result.IsSuccessful = (response.StatusCode == System.Net.HttpStatusCode.OK);
                result.ResultData = response.Content;
            }
            catch (Exception ex)
            {
                Utility.WriteLogs(ex.GetExceptionDetails(), "ErrorLogs\\", "QueryDruid-Exception-" + DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss") + ".log", true);
                result.ErrorMessage = Utility.ConvertModelToString(ex, false);
            }
            return result;
        }
    }

    public class dbiMysql : DatabaseInterface
    {
        public override QueryResultVM QueryData(string SQLQuery)
        {
            var result = new QueryResultVM(false, "", "");
            try
            {
                var resultList = new List<Dictionary<string, object>>();
                string connectionString;
                connectionString = DBConnection.Connect("CDRdbDF"); // the asteriskcdrdb connection of Config.json, not a fixed private host

                MySql.Data.MySqlClient.MySqlConnection conn;
                conn = new MySql.Data.MySqlClient.MySqlConnection(connectionString);
                conn.Open();
                // The inner finally closes the connection whether reading succeeds or throws. The
                // exception then reaches the outer catch, which writes no log file, unlike the
                // Druid methods.
                try
                {
                    MySql.Data.MySqlClient.MySqlCommand cmd;
                    cmd = conn.CreateCommand();
                    cmd.CommandText = SQLQuery;
                    cmd.Connection = conn;
                    MySql.Data.MySqlClient.MySqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        var row = new Dictionary<string, object>(rdr.FieldCount - 1);
                        for (var i = 0; i < rdr.FieldCount; i++)
                            row[rdr.GetName(i)] = rdr.GetValue(i);
                        resultList.Add(row);
                    }
                }
                finally
                {
                    conn.Close();
                }

                // Success is set only after every row has been read. The JSON is an array of
                // objects: two rows of id and name give [{"id":1,"name":"a"},{"id":2,"name":"b"}],
                // and no rows give [].
                result.IsSuccessful = true;
                result.ResultData = Newtonsoft.Json.JsonConvert.SerializeObject(resultList);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = Utility.ConvertModelToString(ex, false);
            }
            return result;
        }
    }
}
