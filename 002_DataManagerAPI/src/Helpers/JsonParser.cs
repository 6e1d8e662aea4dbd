using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Searches of a JSON tree.
    /// </summary>
    public static class JsonParser
    {
        /// <summary>
        /// The values of every property with this name anywhere in the tree, in document order (an outer match before
        /// the matches inside its value).
        /// </summary>
        public static List<JToken> FindTokens(JToken containerToken, string name)
        {
            var matches = new List<JToken>();
            FindTokens(containerToken, name, matches);
            return matches;
        }

        private static void FindTokens(JToken containerToken, string name, List<JToken> matches)
        {
            if (containerToken.Type == JTokenType.Object)
            {
                foreach (JProperty child in containerToken.Children<JProperty>())
                {
                    if (child.Name == name)
                    {
                        matches.Add(child.Value);
                    }
                    FindTokens(child.Value, name, matches);
                }
            }
            else if (containerToken.Type == JTokenType.Array)
            {
                foreach (JToken child in containerToken.Children())
                {
                    FindTokens(child, name, matches);
                }
            }
        }
    }
}
