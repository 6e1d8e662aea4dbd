/*
 * Output row for FC01 and FC02 figures per company, branch and area, where each figure comes as
 * SUM, AVG, MIN and MAX. Every property, identifiers included, is marked to ignore nulls, so a
 * serialized row lists only the grouping levels and measures that were filled in. It mirrors the
 * measures of SiteArea1mData but carries every identifier and the time as strings.
 */
using DataManagerAPI.DataObject;
using System;

namespace DataManagerAPI.ViewModels.DataObject
{
    public class FCVM
    {
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String CompanyId { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String CompanyName { get; set; }
        /// <summary>
        /// Group ids are strings here, while SiteArea1mData holds BranchGroupId and AreaGroupId as
        /// Int32?, so copying between the two needs a conversion.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String BranchGroupId { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String BranchId { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String BranchName { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String AreaId { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String AreaName { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String AreaGroupId { get; set; }
        /// <summary>
        /// Int32? lets an absent measure be dropped from output instead of being sent as 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int32? FC01_1_SUM { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int32? FC01_1_AVG { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int32? FC01_1_MIN { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int32? FC01_1_MAX { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int32? FC02_1_SUM { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int32? FC02_1_AVG { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int32? FC02_1_MIN { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int32? FC02_1_MAX { get; set; }
        /// <summary>
        /// Time as text, so no format is enforced; SiteArea1mData keeps a DateTime? of this name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public String DateTime { get; set; }
    }
}
