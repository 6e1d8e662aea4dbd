/*
 * An entity type and a string type id, both required in JSON, with TagType falling back to 0 when
 * omitted.
 */
using Newtonsoft.Json;

namespace VelbeMex.ViewModel.TagModule
{
    public class EntityCreationVM
    {
        [JsonRequired, JsonProperty("type")]
        public string Type { get; set; }
        [JsonRequired, JsonProperty("typeId")]
        public string TypeId { get; set; }
        [JsonProperty("tagType")]
        public int TagType { get; set; } = 0;
    }
}
