/*
 * Name, company and server guid for a new tag, all required. The guid is read from the lowercase
 * serverguid key, and TagType defaults to 0.
 */
using Newtonsoft.Json;

namespace VelbeMex.ViewModel.TagModule
{
    public class TagCreationVM
    {
        [JsonRequired, JsonProperty("name")]
        public string Name { get; set; }
        [JsonRequired, JsonProperty("companyId")]
        public long CompanyId { get; set; }
        [JsonRequired, JsonProperty("serverguid")]
        public string ServerGuid { get; set; }
        [JsonProperty("tagType")]
        public int TagType { get; set; } = 0;
    }
}
