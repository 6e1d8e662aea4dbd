/*
 * Lists tag ids to apply to one entity. The entity type, the entity id and the tag list are
 * required in JSON, while TagType stays 0 if absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VelbeMex.ViewModel.TagModule
{
    public class EntityTaggingVM
    {
        [JsonRequired, JsonProperty("entityType")]
        public string EntityType { get; set; }
        [JsonRequired, JsonProperty("entityTypeId")]
        public string EntityTypeId { get; set; }
        [JsonRequired, JsonProperty("tagIds")]
        public IEnumerable<long> TagIds { get; set; }
        [JsonProperty("tagType")]
        public int TagType { get; set; } = 0;
    }
}
