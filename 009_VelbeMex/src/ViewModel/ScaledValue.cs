using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// One value of DataPreparationVM.Data; no caller reads its members, so every member posted is kept as sent
    /// and written back out unchanged.
    /// </summary>
    public class ScaledValue
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Members { get; set; } = new Dictionary<string, JToken>();
    }
}
