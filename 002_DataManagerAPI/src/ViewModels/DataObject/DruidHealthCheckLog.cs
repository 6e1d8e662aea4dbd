/*
 * Two shapes of health-check readings: DruidHealthCheckLog is a stored record with company, branch
 * and upload times, and HCVM is a leaner output row keyed by device name. Each reading, HC01 and
 * HC02, carries a value plus AVG, MIN and MAX. All of these are nullable, so a missing figure
 * stays null rather than zero.
 */
using DataManagerAPI.DataObject;
using System;

namespace DataManagerAPI.ViewModels.DataObject
{
    public class DruidHealthCheckLog
    {
        public String BranchId { get; set; }
        public String CompanyId { get; set; }
        public String BranchName { get; set; }
        public String CompanyName { get; set; }
        public Int64? HC01 { get; set; }
        public Int64? HC01_AVG { get; set; }
        public Int64? HC01_MIN { get; set; }
        public Int64? HC01_MAX { get; set; }
        public Int64? HC02 { get; set; }
        public Int64? HC02_AVG { get; set; }
        public Int64? HC02_MIN { get; set; }
        public Int64? HC02_MAX { get; set; }
        public String HealthCheckType { get; set; }
        public String Serial { get; set; }
        /// <summary>
        /// Local upload time may be absent, while the UTC time below is non-nullable; an unset UTC
        /// value reads as DateTime.MinValue.
        /// </summary>
        public DateTime? UploadedLocalDateTime { get; set; }
        public DateTime UploadedUTCDateTime { get; set; }
    }

    /// <summary>
    /// On output, null readings and a null DateTime are left out of the JSON, but IOTDeviceName has
    /// no such attribute and is not covered by that rule.
    /// </summary>
    public class HCVM
    {
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DateTime { get; set; }
        public string IOTDeviceName { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? HC01 { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? HC01_AVG { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? HC01_MIN { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? HC01_MAX { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? HC02 { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? HC02_AVG { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? HC02_MIN { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? HC02_MAX { get; set; }
    }
}
