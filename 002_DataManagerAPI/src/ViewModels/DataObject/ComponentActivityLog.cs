/*
 * Shapes one component activity record: ComponentActivityLog holds numeric codes for the action,
 * location and updating user, plus a nested ActionDetailsVM with the free-form details. Every
 * ActionDetailsVM property is marked to ignore nulls. Newtonsoft therefore writes only the details
 * that were set, and skips null values when reading them back.
 */
using DataManagerAPI.DataObject;
using System;

namespace DataManagerAPI.ViewModels.DataObject
{
    public class ComponentActivityLog
    {
        /// <summary>
        /// A numeric code, where ActivityLogOutputVM carries the activity as text instead.
        /// </summary>
        public Int32 Action { get; set; }
        public ActionDetailsVM ActionDetails { get; set; }
        public String ComponentSerial { get; set; }
        public String ComponentType { get; set; }
        public Int32 FootFallToolsVersion { get; set; }
        public char Grade { get; set; }
        public Int32 Location { get; set; }
        public String TestAppVersion { get; set; }
        public String OdooUserName { get; set; }
        /// <summary>
        /// Numeric user id, kept alongside the user name text above.
        /// </summary>
        public Int32 UpdatedBy { get; set; }
        /// <summary>
        /// Non-nullable, so a record read without this value keeps DateTime.MinValue.
        /// </summary>
        public DateTime __time { get; set; }
    }

    /// <summary>
    /// Every property is a string, so readings such as Voltage, Current and Power travel as text
    /// and are not parsed or range-checked here.
    /// </summary>
    public class ActionDetailsVM 
    {
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Variant { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string BatchID { get; set; }

        /// <summary>
        /// Lowercase name, unlike its siblings; with default naming it appears as "status" in JSON.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string status { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string XValue { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string YValue { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Remarks { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Voltage { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Current { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Power { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string TestGrade { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string TestResult { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string TestStatus { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string TestedXvalue { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string TestedYvalue { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string LastUpdatedDateTime { get; set; }
    }
}
