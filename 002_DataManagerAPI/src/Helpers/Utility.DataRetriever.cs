using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// The helpers the data retriever, the process manager and the data tally call: times, enums, script paths and
    /// files, and Druid SQL.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// Appends a line to the log of the process terminator.
        /// </summary>
        public static void WriteProcessTerminatorLogs(string content, string folder, string fileName)
        {
            WriteLogs(content, folder, fileName, true);
        }

        /// <summary>
        /// The folder that holds the code run beside the program (its Python scripts under "Python"), from the
        /// CodeInjectionParentPath setting of Config.json (relative to its folder), with a trailing separator.
        /// </summary>
        public static string CodeInjectionParentPath
        {
            get
            {
                string dir = GetThisServerDataManagerHostAddress("CodeInjectionParentPath", Root());
                // A relative folder is read from the folder of Config.json.
                dir = Path.GetFullPath(Path.Combine(RetailCamModulesConfigDirPath(), dir));
                return dir.EndsWith(Path.DirectorySeparatorChar) ? dir : dir + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// The Python program the scripts run with: the PythonProgramPath setting of Config.json, else the given path.
        /// </summary>
        public static string PythonProgramPath(string defaultPath)
        {
            return GetThisServerDataManagerHostAddress("PythonProgramPath", defaultPath);
        }

        /// <summary>
        /// The RetailCam module's address (ending in "/"), from the RetailCamModuleURL setting of Config.json.
        /// </summary>
        public static string GetRetailCamModuleURL()
        {
            string url = GetThisServerDataManagerHostAddress("RetailCamModuleURL");
            return url.EndsWith("/") ? url : url + "/";
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 of the time as it stands.
        /// </summary>
        public static long ConvertToTimestamp(DateTime value)
        {
            return LoggingManagers.Helper.Utilities.ConvertToTimestamp(value);
        }

        /// <summary>
        /// The last second of the hour before this one: 10:23 gives 09:59:59, 00:05 gives 23:59:59 of the day before.
        /// </summary>
        public static DateTime GetEndOfLastHourDateTime(this DateTime value)
        {
            return value.Date.AddHours(value.Hour).AddSeconds(-1);
        }

        /// <summary>
        /// The last second of the day of the time (of today when it has none).
        /// </summary>
        public static DateTime GetEndOfDayDateTime(this DateTime? value)
        {
            return (value ?? DateTime.Today).Date.AddDays(1).AddSeconds(-1);
        }

        public static DateTime GetStartOfDayDateTime(this DateTime value)
        {
            return value.Date;
        }

        public static DateTime GetStartOfDayDateTime(this DateTime? value)
        {
            return (value ?? DateTime.Today).Date;
        }

        /// <summary>
        /// The same time marked as UTC.
        /// </summary>
        public static DateTime ToNewDateTimeUTCKind(this DateTime value)
        {
            return DateTime.SpecifyKind(value, DateTimeKind.Utc);
        }

        public static string GetEnumName(this Enum value)
        {
            return Enum.GetName(value.GetType(), value);
        }

        public static int GetEnumInteger(this Enum value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// The start of the local day, in the timezone, of the UTC time.
        /// </summary>
        public static DateTime GetStartofLocalDateTime(DateTime utcDateTime, string timezone)
        {
            return GetLocalDateTime(utcDateTime, timezone).Date;
        }

        /// <summary>
        /// Every minute from the start to the end (both taken in), each cut to the minute.
        /// </summary>
        public static List<DateTime> GetAllMinuteBetweenTwoDate(DateTime start, DateTime end)
        {
            return Steps(start.Date.AddHours(start.Hour).AddMinutes(start.Minute), end, t => t.AddMinutes(1));
        }

        public static List<DateTime> GetAllHourBetweenTwoDate(DateTime start, DateTime end)
        {
            return Steps(start.Date.AddHours(start.Hour), end, t => t.AddHours(1));
        }

        public static List<DateTime> GetAllDayBetweenTwoDate(DateTime start, DateTime end)
        {
            return Steps(start.Date, end, t => t.AddDays(1));
        }

        private static List<DateTime> Steps(DateTime from, DateTime to, Func<DateTime, DateTime> next)
        {
            var list = new List<DateTime>();
            for (var t = from; t <= to; t = next(t))
            {
                list.Add(t);
            }
            return list;
        }

        /// <summary>
        /// The data-object request of one metric of a bus data request.
        /// </summary>
        public static DataRetrieverInputVM ConvertToDataRetrieverTypeVM(BusDataInput input, string metric)
        {
            return new DataRetrieverInputVM
            {
                Type = input.Type,
                TypeIds = input.TypeIds ?? new List<string>(),
                MetricCode = metric,
                StartDateTime = input.StartDateTime,
                EndDateTime = input.EndDateTime,
                DataInterval = (AggregationLevel)input.DataInterval,
                DataIntervalValue = input.DataIntervalValue,
                TimeMode = TimeMode.None,
                SumBy = SumMode.Sum
            };
        }

        /// <summary>
        /// Reads a JSON file into T (default when the file is missing).
        /// </summary>
        public static T ReadJsonFromFile<T>(string path)
        {
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default;
        }

        public static void DeleteDirectoryIfExists(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// The folder a Python process of the type writes its output to.
        /// </summary>
        public static string GetPythonProcessDirectory(PythonProcessDataType type)
        {
            return Root() + "PythonOutputFiles/" + Enum.GetName(typeof(PythonProcessDataType), type) + "/";
        }

        /// <summary>
        /// The output file of a level, e.g. BranchDataOutput.json.
        /// </summary>
        public static string GetPythonProcessFileName(DataRetrievalLevel level)
        {
            return level.ToString() + "DataOutput.json";
        }

        /// <summary>
        /// The database view a level and interval of counting data is read from: SiteHourlyDataView or
        /// SiteDailyDataView for branches, AreaHourlyDataView or AreaDailyDataView for areas.
        /// </summary>
        public static string GetDBViewName(DataRetrievalLevel level, DataRetrievalInterval interval)
        {
            string prefix = level == DataRetrievalLevel.Area ? "Area" : "Site";
            string span = interval == DataRetrievalInterval.Daily ? "Daily" : "Hourly";
            return prefix + span + "DataView";
        }

        /// <summary>
        /// Runs a Druid SQL body ({"query": ...}) on the Druid server of the DruidServerURL system setting; Message is
        /// the answer's rows as JSON.
        /// </summary>
        public static ResponseVM QueryDruid(string body)
        {
            var response = new ResponseVM();
            try
            {
                var client = new RestClient(SystemSettingService.GetDruidServerUrl() + "druid/v2/sql/");
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("application/json", body, ParameterType.RequestBody);
                IRestResponse result = client.Execute(request);
                response.IsSuccessful = result.IsSuccessful;
                response.Message = result.Content;
                if (!result.IsSuccessful)
                {
                    response.ErrorMessage = result.ErrorMessage ?? result.Content;
                }
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.Message;
            }
            return response;
        }
    }
}
