using System;
using System.Collections.Generic;
using DataManagerAPI.EnumItem;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using NodaTime;
using RestSharp;
using HelperUtility = DataManagerAPI.Helpers.Utility;

namespace FensaTix.Utility
{
    /// <summary>
    /// The FensaTix utility, also called FFCUtility and MetaUtility.APIUtility: outside addresses, tokens, HTTP calls
    /// and time zones.
    /// </summary>
    public static partial class TORTELIOUtility
    {
        /// <summary>
        /// The address of a project (a ProjectURL value): the {name}Url setting of Config.json, e.g. DataManagerApiUrl.
        /// </summary>
        public static string GetProjectURL(int project)
        {
            return HelperUtility.GetThisServerDataManagerHostAddress((ProjectURL)project + "Url");
        }

        /// <summary>
        /// POSTs the payload as JSON and reads the JSON answer into T (default when the answer is empty).
        /// </summary>
        public static T PostUsingAPICall<T>(string url, object payload)
        {
            var request = new RestRequest(Method.POST);
            request.AddParameter("application/json", JsonConvert.SerializeObject(payload), ParameterType.RequestBody);
            IRestResponse response = new RestClient(url).Execute(request);
            if (!response.IsSuccessful)
            {
                throw new Exception($"POST {url} failed: {(int)response.StatusCode} {response.ErrorMessage ?? response.Content}");
            }
            return string.IsNullOrEmpty(response.Content) ? default : JsonConvert.DeserializeObject<T>(response.Content);
        }

        public static AccessToken DecryptAToken(string token)
        {
            return HelperUtility.DecryptAToken(token);
        }

        public static AccessToken DecryptHexAccessToken(string accessToken, string aToken, string unused = "")
        {
            return HelperUtility.DecryptHexAccessToken(accessToken, aToken, unused);
        }

        public static bool IsLocalDebug()
        {
            return HelperUtility.IsLocalDebug();
        }

        /// <summary>
        /// True when Config.json's IsStaging setting is true.
        /// </summary>
        public static bool IsStaging()
        {
            return bool.TryParse(HelperUtility.GetThisServerDataManagerHostAddress("IsStaging"), out bool staging) && staging;
        }

        /// <summary>
        /// The zone of an Olson (IANA) id such as "Asia/Kuala_Lumpur"; null where this machine does not know the id.
        /// </summary>
        public static TimeZoneInfo OlsonTimeZoneToTimeZoneInfo(string olsonTimeZoneId)
        {
            return olsonTimeZoneId != null && TimeZoneInfo.TryFindSystemTimeZoneById(olsonTimeZoneId, out TimeZoneInfo zone) ? zone : null;
        }

        /// <summary>
        /// The zone of a NodaTime (tzdb) id, built from its current offset where this machine does not know the id;
        /// null where tzdb does not know it either.
        /// </summary>
        public static TimeZoneInfo NodaTimeZoneToTimeZoneInfo(string nodaTimeZoneId)
        {
            TimeZoneInfo zone = OlsonTimeZoneToTimeZoneInfo(nodaTimeZoneId);
            if (zone != null)
            {
                return zone;
            }
            DateTimeZone noda = nodaTimeZoneId == null ? null : DateTimeZoneProviders.Tzdb.GetZoneOrNull(nodaTimeZoneId);
            if (noda == null)
            {
                return null;
            }
            TimeSpan offset = noda.GetUtcOffset(SystemClock.Instance.GetCurrentInstant()).ToTimeSpan();
            return TimeZoneInfo.CreateCustomTimeZone(nodaTimeZoneId, offset, nodaTimeZoneId, nodaTimeZoneId);
        }

        /// <summary>
        /// The text with each {open}key{close} replaced by the key's value.
        /// </summary>
        public static string ReplaceStringWithValue(string text, Dictionary<string, string> values, string open, string close)
        {
            foreach (KeyValuePair<string, string> pair in values)
            {
                text = text.Replace(open + pair.Key + close, pair.Value);
            }
            return text;
        }
    }
}
