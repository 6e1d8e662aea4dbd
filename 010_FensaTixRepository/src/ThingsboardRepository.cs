using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using RestSharp;

namespace FensaTix.Repository
{
    /// <summary>
    /// The rule chains on the IoT platform (ThingsBoard) at the ThingsBoard setting, signed in with the tenant account as
    /// TBService does.
    /// </summary>
    public class ThingsboardRepository
    {
        private readonly TBService _tbService = new TBService(new RetailCamControlPanelContext());

        /// <summary>
        /// Creates an empty rule chain of that name.
        /// </summary>
        public ThingsboardRuleChain CreateRuleChain(string name)
        {
            return JsonConvert.DeserializeObject<ThingsboardRuleChain>(Call(Method.POST, "api/ruleChain", JsonConvert.SerializeObject(new { name, type = "CORE" })));
        }

        /// <summary>
        /// Saves the nodes and connections of a rule chain (metadata JSON naming the chain in ruleChainId).
        /// </summary>
        public string SaveRuleChainMetadata(string metadataJson)
        {
            return Call(Method.POST, "api/ruleChain/metadata", metadataJson);
        }

        /// <summary>
        /// The rule chain of exactly that name; null when there is none.
        /// </summary>
        public ThingsboardRuleChain GetRuleChainByName(string name)
        {
            for (int page = 0; ; page++)
            {
                var found = JsonConvert.DeserializeObject<ThingsboardPage<ThingsboardRuleChain>>(
                    Call(Method.GET, $"api/ruleChains?pageSize=100&page={page}&textSearch={Uri.EscapeDataString(name)}", null));
                ThingsboardRuleChain chain = found.data.FirstOrDefault(c => c.name == name);
                if (chain != null || !found.hasNext)
                {
                    return chain;
                }
            }
        }

        public void DeleteRuleChain(string ruleChainId)
        {
            Call(Method.DELETE, "api/ruleChain/" + ruleChainId, null);
        }

        private string Call(Method method, string path, string body)
        {
            ResponseVM login = _tbService.TBLoginWithTenantAccount();
            if (!login.IsSuccessful)
            {
                throw new Exception("ThingsBoard sign-in failed: " + (login.ErrorMessage ?? login.Message));
            }
            var request = new RestRequest(method);
            request.AddHeader("X-Authorization", "Bearer " + JsonConvert.DeserializeObject<AuthorizeResponseVM>(login.Message).token);
            if (body != null)
            {
                request.AddParameter("application/json", body, ParameterType.RequestBody);
            }
            IRestResponse response = new RestClient(_tbService.TBUrl + path).Execute(request);
            if (!response.IsSuccessful)
            {
                throw new Exception($"ThingsBoard {method} {path} failed: {(int)response.StatusCode} {response.Content}");
            }
            return response.Content;
        }
    }

    /// <summary>
    /// A rule chain of the IoT platform: id.id is its UUID.
    /// </summary>
    public class ThingsboardRuleChain
    {
        public ThingsboardEntityId id { get; set; }
        public string name { get; set; }
    }

    public class ThingsboardEntityId
    {
        public string entityType { get; set; }
        public string id { get; set; }
    }

    /// <summary>
    /// One page of a platform list.
    /// </summary>
    public class ThingsboardPage<T>
    {
        public List<T> data { get; set; }
        public bool hasNext { get; set; }
    }
}
