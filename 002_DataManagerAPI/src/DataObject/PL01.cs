/*
 * Counts calls in the call-detail table asteriskcdrdb.cdr whose LastApp is Dial and whose
 * Disposition is ANSWERED, per time bucket. pullData builds a MySQL query whose bucket expression
 * depends on the requested time resolution, runs it and stores the rows. GetData returns those
 * rows unchanged.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using Newtonsoft.Json;
using DataManagerAPI.Databases;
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
    public class PL01 : DataObjectInterface
    {

        /// <summary>
        /// Stays null until a pull succeeds.
        /// </summary>
        private List<PL01VM> Data;

        public override MetricGroup? MetricGrouping
        {
            get { return null; }
        }
        public override void pullData(ObjectPayload payload, AccessToken token)
        {
            // Cleared first, so a failed query, which throws, leaves GetData returning null rather
            // than the previous pull's rows.
            Data = null;

            QueryResultVM output;
            var outputTotal = "";
            var selectString = "";

            // Every case labels its bucket start as DateTime. The resolution match ignores case,
            // and any other value throws before a query runs.
            switch(payload.Split.TimeResolution.ToLower())
            {
                case "yearly":
                    selectString = "SELECT DATE_FORMAT(calldate,\"%Y-01-01T00:00:00\") as DateTime,count(*) as PL01 ";
                    break;
                case "monthly":
                    selectString = "SELECT DATE(DATE_FORMAT(callDate, '%Y-%m-1')) DateTime, count(callDate) as PL01 ";
                    break;
                case "weekly":
                    // Weekly buckets are 7-day blocks counted from Start, not calendar weeks. A
                    // call 10 days after Start gets FLOOR(10/7)*7 = 7, so it is counted under
                    // Start plus 7 days.
                    selectString = $"SELECT ADDDATE('{payload.Time.Start:yyyy-MM-dd}', FLOOR((DateDiff(Cast(callDate AS DATE), '{payload.Time.Start:yyyy-MM-dd}')) / 7) * 7) DateTime, count(callDate) as PL01 ";
                    break;
                case "daily":
                    selectString = "SELECT Cast(calldate AS DATE) DateTime, COUNT(calldate) as PL01 ";
                    break;
                case "hourly":
                    selectString = "SELECT ADDTIME(Date(callDate), TIME_FORMAT(time(callDate), '%H:00:00')) DateTime, count(callDate) as PL01 ";
                    break;
                case "minutely":
                    selectString = "SELECT DATE_FORMAT(calldate,\"%Y-%m-%dT%H:%i:00\") as DateTime,count(*) as PL01 ";
                    break;
                default:
                    throw new Exception("Time Resolution Not Specified");

            }

            outputTotal += selectString;
            // End is inclusive through 23:59:59 of its day.
            outputTotal += $"FROM asteriskcdrdb.cdr WHERE LastApp = 'Dial' and Disposition = 'ANSWERED' and callDate >= '{payload.Time.Start:yyyy-MM-dd}' and callDate <= '{payload.Time.End:yyyy-MM-dd} 23:59:59' ";
            // Groups by the first select column, the bucket start.
            outputTotal += " Group by 1 ";
            dbiMysql dbObj = new dbiMysql();
            output = dbObj.QueryData(outputTotal);
            if (output.IsSuccessful)
            {              
                Data = JsonConvert.DeserializeObject<List<PL01VM>>(output.ResultData);
            }
            else
            {
                if (output.ErrorMessage != "")
                    throw new Exception(output.ErrorMessage);
                else
                    throw new Exception("Invalid SQL Query");

            }
        }

        public override Object GetData()
        {
            return Data;
        }

    }
}
