using VelbeMex.Enums;
using Newtonsoft.Json;
using System;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// Patch request; every field is JsonRequired, so Newtonsoft rejects JSON missing any of them.
    /// </summary>
    public class DataPacthingVM
    {
        //Data Type to be patched.
        [JsonRequired]
        [JsonProperty("dataType")]
        public DataTypeEnum DataType { get; set; }

        //i.e. company or site of Area
        [JsonRequired]
        [JsonProperty("granularityType")]
        public GranularityTypeEnum GranularityType { get; set; }

        //i.e. companyId or siteId or AreaId
        [JsonRequired]
        [JsonProperty("granularityTypeId")]
        public string GranularityTypeId { get; set; }//guid or long or string

        //How this request is triggered (e.g. manually from TORTELIO)
        [JsonRequired]
        [JsonProperty("triggerSource")]
        public DataPatchingTriggerSource TriggerSource { get; set; }

        //patch by userId
        [JsonRequired]
        [JsonProperty("patchedByUserId")]
        public long PatchedByUserId { get; set; }

        //Customize payload
        [JsonRequired]
        [JsonProperty("payload")]
        public object Payload { get; set; }
    }

    /// <summary>
    /// Holds a count returned under the column name _col0.
    /// </summary>
    public class PrestoResultCount
    {
        public string _col0 { get; set; }
    }
}
