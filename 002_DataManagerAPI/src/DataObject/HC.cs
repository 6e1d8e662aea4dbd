/*
 * Reads device health-check averages from a Druid table and hands them back as view models. HC
 * holds the shared pieces: it turns company or branch ids into camera serials from the
 * control-panel database, and it maps result rows for output. HC01 and HC02 differ only in the
 * HealthCheckType filter ('Storage' or 'Temperature') and the column alias they query. Each
 * pullData collects serials, runs one per-period query, then runs one summary query for each
 * matching metric code, and appends every result into one list. GetData maps that list, so
 * pullData must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Newtonsoft.Json;
using DataManagerAPI.Databases;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using DataManagerAPI.ViewModels.DataObject;
using NodaTime;
using NodaTime.Extensions;
using QRCoder;
using System.Text.RegularExpressions;


namespace DataManagerAPI.DataObject
{
    /// <summary>
    /// Base for the health-check objects. Subclasses supply MetricGrouping and pullData, and store
    /// their rows in Data.
    /// </summary>
    public abstract class HC : DataObjectInterface
    {
        /// <summary>
        /// Filled by pullData with per-period rows followed by any summary rows. It stays null
        /// until a pull completes, and GetData maps whatever it holds.
        /// </summary>
        public List<DruidHealthCheckLog> Data;
        public override object GetData()
        {
            // The mapper is rebuilt on every call. DateTime is written as local time with no
            // offset, in the form yyyy-MM-ddTHH:mm:ss, and is null when the row has no
            // UploadedLocalDateTime.
            var config = new MapperConfiguration(cfg => {
                cfg.CreateMap<DruidHealthCheckLog, HCVM>()
                .ForMember(d => d.DateTime, o => o.MapFrom(s => s.UploadedLocalDateTime.HasValue ? s.UploadedLocalDateTime.Value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss") : null))
                .ForMember(d => d.IOTDeviceName, o => o.MapFrom(s => s.Serial));
            });
            IMapper iMapper = config.CreateMapper();
            return iMapper.Map<List<DruidHealthCheckLog>, List<HCVM>>(Data);
        }
        /// <summary>
        /// Returns the camera serials of every branch of one company, grouped in branch order.
        /// Duplicates are kept, and a company with no branches gives an empty list. companyId goes
        /// through Convert.ToInt64, so it is expected to be a numeric string. Both lookups share
        /// one context, which is disposed on exit.
        /// </summary>
        public List<string> getDeviceByCompany(string companyId)
        {
            List<string> ret = new List<string>();

            using (var dbc = new RetailCamControlPanelContext())
            {

                var branchList = dbc.Ffbranches.Where(w => w.CompanyId == Convert.ToInt64(companyId)).Select(s => s.Id).ToList();
                foreach (var branchId in branchList)
                {
                    // One camera query runs per branch, so a company with N branches costs N + 1
                    // queries.
                    var devObj = dbc.Ffcameras.Where(w => w.BranchId == branchId).Select(s => s.Serial).ToList();
                    ret.AddRange(devObj);
                }


            }
    
            return ret;
        }

        /// <summary>
        /// Treats siteId as a branch id and returns that branch's camera serials. ToList
        /// materialises them before the context is disposed.
        /// </summary>
        public List<string> getDeviceBySite(string siteId)
        {
            using (var dbc = new RetailCamControlPanelContext())
            {

                var devObj = dbc.Ffcameras.Where(w => w.BranchId == Convert.ToInt64(siteId)).Select(s => s.Serial).ToList();
                return devObj;
            }
        
           
        }

    }

    public class HC01 : HC
    {

        public override MetricGroup? MetricGrouping
        {
            get { return MetricGroup.TORTELIO_Health_Check; }
        }
        public override void pullData(ObjectPayload payload, AccessToken token)
        {
            QueryResultVM outputTemp;
            List<DruidHealthCheckLog> outputTotal = new List<DruidHealthCheckLog>();
            List<string> deviceIDs = new List<string>();
            // Only the first non-empty dimension is used. Company wins over Branch, and Branch
            // wins over IOTDevice; the others are ignored even when filled.
            if (payload.Dimension.Company != null && payload.Dimension.Company.Count() > 0)
            {
                foreach(var comapnyId in payload.Dimension.Company)
                {
                    deviceIDs.AddRange(getDeviceByCompany(comapnyId));
                }
            }
            else if (payload.Dimension.Branch != null && payload.Dimension.Branch.Count() > 0)
            {
                foreach (var branchId in payload.Dimension.Branch)
                {
                    deviceIDs.AddRange(getDeviceBySite(branchId));
                }
            }
            else if (payload.Dimension.IOTDevice != null && payload.Dimension.IOTDevice.Count() > 0)
            {
                // Device ids are used as given and are not looked up in the camera table.
                deviceIDs.AddRange(payload.Dimension.IOTDevice);
            }
            else
            {
                throw new Exception("Empty Comapany/Branch/IOTDevice");
            }
            // A company or branch with no cameras has no rows, and an empty IN list is not valid SQL.
            if (deviceIDs.Count == 0)
            {
                Data = outputTotal;
                return;
            }



            // The resolution name becomes a DATE_TRUNC unit. "daily" turns into "day" and "ly" is
            // stripped, so "hourly" gives "hour", "monthly" gives "month" and "minutely" gives
            // "minute". Single quotes are doubled so the value stays inside the string literal.
            var selectString = "SELECT Serial,AVG(HealthCheckInfo) as HC01, DATE_TRUNC('" + payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "").Replace("'", "''") + "',TIME_PARSE(UploadedLocalDateTime)) as UploadedLocalDateTime ";
            var fromString = "FROM \"device-health-check-log\" ";
            // The start bound is a date-only string. The end bound runs to the last second of the
            // End day.
            var queryRange = $"WHERE UploadedLocalDateTime >= '{payload.Time.Start:yyyy-MM-dd}' and UploadedLocalDateTime <= '{payload.Time.End:yyyy-MM-dd}T23:59:59Z' AND HealthCheckType = 'Storage' ";
            // The "3" groups by the third select column, the truncated timestamp, which gives one
            // row per serial per period.
            var groupString = "GROUP BY Serial,3";
            dbiDruid dbObj = new dbiDruid();
            // Each serial is quoted with its own quotes doubled, and a null id becomes ''. For
            // example, ab'c is sent as 'ab''c'.
            var deviceList = string.Join(',', deviceIDs.Select(d => "'" + (d ?? "").Replace("'", "''") + "'"));
            var addDevice = "AND Serial in (" + deviceList + ") ";
            outputTemp = dbObj.QueryData(selectString + fromString + queryRange + addDevice + groupString);
            // On failure the query's error text is thrown, or a generic message when that text is
            // empty. Data is not assigned in that case.
            if (outputTemp.IsSuccessful)
            {
                var deserializeTotal = JsonConvert.DeserializeObject<List<DruidHealthCheckLog>>(outputTemp.ResultData);
                outputTotal.AddRange(deserializeTotal);
            }
            else
            {
                if (outputTemp.ErrorMessage != "")
                    throw new Exception(outputTemp.ErrorMessage);
                else
                    throw new Exception("Invalid SQL Query");
            }
            // For an HC01 metric code, the per-period query is wrapped as a subquery and reduced
            // to one row per serial for each requested aggregation. SUM is skipped.
            foreach (MetricCodeVM the_metric_code in payload.MetricCodes)
            {
                if (the_metric_code.MetricCode == "HC01" && the_metric_code.AggregationMode.Any(w => w != "SUM"))
                {
                    // Example: AggregationMode ["AVG","SUM","MAX"] yields "AVG(HC01) as HC01_AVG
                    // ,MAX(HC01) as HC01_MAX ". The outer query is then SELECT Serial, those
                    // columns FROM (the per-period query) group by Serial.
                    var metricString = string.Join(',', the_metric_code.AggregationMode.Where(w=>w!= "SUM")
                                                                                  .Select(d => AggregationFunction(d) + "(HC01) as HC01_"+d+" "));
                    var selectString02 = "SELECT Serial," + metricString + "FROM (";
                    // This appends to groupString itself, so a second HC01 entry in MetricCodes
                    // would add a second ")group by Serial".
                    groupString += ")group by Serial";
                    outputTemp = dbObj.QueryData(selectString02 + selectString + fromString + queryRange + addDevice + groupString);
                    if (outputTemp.IsSuccessful)
                    {
                        var deserializeTotal = JsonConvert.DeserializeObject<List<DruidHealthCheckLog>>(outputTemp.ResultData);
                        // Summary rows are appended after the per-period rows in the same list
                        // that GetData later maps.
                        outputTotal.AddRange(deserializeTotal);
                    }
                    else
                    {
                        if (outputTemp.ErrorMessage != "")
                            throw new Exception(outputTemp.ErrorMessage);
                        else
                            throw new Exception("Invalid SQL Query");
                    }

                }

            }
            Data = outputTotal;
        }

        /// <summary>
        /// Accepts only an identifier-shaped name (letters, digits and underscore, not starting
        /// with a digit) and returns it unchanged. "MAX" passes, while "MAX(x)", "" and null throw
        /// before any summary query is sent.
        /// </summary>
        private static string AggregationFunction(string mode)
        {
            if (mode == null || !Regex.IsMatch(mode, "^[A-Za-z_][A-Za-z0-9_]*$"))
                throw new Exception("Invalid Aggregation Mode");
            return mode;
        }

    }



    public class HC02 : HC
    {

        public override MetricGroup? MetricGrouping
        {
            get { return MetricGroup.TORTELIO_Health_Check; }
        }
        /// <summary>
        /// Same flow as HC01.pullData, with HealthCheckType 'Temperature' and columns named HC02. A
        /// change to the query shape in one class needs the same change in the other.
        /// </summary>
        public override void pullData(ObjectPayload payload, AccessToken token)
        {
            QueryResultVM outputTemp;
            List<DruidHealthCheckLog> outputTotal = new List<DruidHealthCheckLog>();
            List<string> deviceIDs = new List<string>();
            // The first non-empty dimension wins, in the order Company, Branch, IOTDevice. If all
            // three are empty, the method throws.
            if (payload.Dimension.Company != null && payload.Dimension.Company.Count() > 0)
            {
                foreach (var comapnyId in payload.Dimension.Company)
                {
                    deviceIDs.AddRange(getDeviceByCompany(comapnyId));
                }
            }
            else if (payload.Dimension.Branch != null && payload.Dimension.Branch.Count() > 0)
            {
                foreach (var branchId in payload.Dimension.Branch)
                {
                    deviceIDs.AddRange(getDeviceBySite(branchId));
                }
            }
            else if (payload.Dimension.IOTDevice != null && payload.Dimension.IOTDevice.Count() > 0)
            {
                deviceIDs.AddRange(payload.Dimension.IOTDevice);
            }
            else
            {
                throw new Exception("Empty Comapany/Branch/IOTDevice");
            }
            // A company or branch with no cameras has no rows, and an empty IN list is not valid SQL.
            if (deviceIDs.Count == 0)
            {
                Data = outputTotal;
                return;
            }



            var selectString = "SELECT Serial,AVG(HealthCheckInfo) as HC02, DATE_TRUNC('" + payload.Split.TimeResolution.ToLower().Replace("daily", "day").Replace("ly", "").Replace("'", "''") + "',TIME_PARSE(UploadedLocalDateTime)) as UploadedLocalDateTime ";
            var fromString = "FROM \"device-health-check-log\" ";
            // Start is a date-only bound, taken from midnight. End is inclusive through 23:59:59
            // of that day.
            var queryRange = $"WHERE UploadedLocalDateTime >= '{payload.Time.Start:yyyy-MM-dd}' and UploadedLocalDateTime <= '{payload.Time.End:yyyy-MM-dd}T23:59:59Z' AND HealthCheckType = 'Temperature' ";
            var groupString = "GROUP BY Serial,3";
            dbiDruid dbObj = new dbiDruid();
            var deviceList = string.Join(',', deviceIDs.Select(d => "'" + (d ?? "").Replace("'", "''") + "'"));
            var addDevice = "AND Serial in (" + deviceList + ") ";
            outputTemp = dbObj.QueryData(selectString + fromString + queryRange + addDevice + groupString);
            if (outputTemp.IsSuccessful)
            {
                var deserializeTotal = JsonConvert.DeserializeObject<List<DruidHealthCheckLog>>(outputTemp.ResultData);
                outputTotal.AddRange(deserializeTotal);
            }
            else
            {
                if (outputTemp.ErrorMessage != "")
                    throw new Exception(outputTemp.ErrorMessage);
                else
                    throw new Exception("Invalid SQL Query");
            }
            // Each HC02 entry with a non-SUM mode runs its own summary query. groupString grows
            // with every such entry, just as in HC01.
            foreach (MetricCodeVM the_metric_code in payload.MetricCodes)
            {
                if (the_metric_code.MetricCode == "HC02" && the_metric_code.AggregationMode.Any(w => w != "SUM"))
                {
                    var metricString = string.Join(',', the_metric_code.AggregationMode.Where(w => w != "SUM")
                                                                                  .Select(d => AggregationFunction(d) + "(HC02) as HC02_" + d + " "));
                    var selectString02 = "SELECT Serial," + metricString + "FROM (";
                    groupString += ")group by Serial";
                    outputTemp = dbObj.QueryData(selectString02 + selectString + fromString + queryRange + addDevice + groupString);
                    if (outputTemp.IsSuccessful)
                    {
                        var deserializeTotal = JsonConvert.DeserializeObject<List<DruidHealthCheckLog>>(outputTemp.ResultData);
                        outputTotal.AddRange(deserializeTotal);
                    }
                    else
                    {
                        if (outputTemp.ErrorMessage != "")
                            throw new Exception(outputTemp.ErrorMessage);
                        else
                            throw new Exception("Invalid SQL Query");
                    }

                }

            }
           
            Data = outputTotal;
        }

        /// <summary>
        /// Applies the same identifier check as HC01.AggregationFunction to the HC02 aggregation
        /// names.
        /// </summary>
        private static string AggregationFunction(string mode)
        {
            if (mode == null || !Regex.IsMatch(mode, "^[A-Za-z_][A-Za-z0-9_]*$"))
                throw new Exception("Invalid Aggregation Mode");
            return mode;
        }
    }
}
