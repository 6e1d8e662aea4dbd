using System;
using System.Text;
using DomainObject.ViewModel;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// An app deployed for one company from the files of a GitLab project (GitLab API v4); each app type says in
    /// OnAppCreated which files it writes there.
    /// </summary>
    public abstract class App
    {
        public long CompanyId { get; }
        public string Params { get; }
        /// <summary>
        /// The app's own address (the STAUrl field of Params); AppDeploymentManager stores it with ".fensatix.com" appended.
        /// </summary>
        public string STA_Url { get; }
        public string MariaDbport { get; set; }
        public string YamlfileLocation { get; set; }
        public string MariaDBConnection { get; set; }

        protected App(AppVM appVM)
        {
            CompanyId = appVM.CompanyId;
            Params = appVM.Params;
            try
            {
                STA_Url = JObject.Parse(Params ?? "{}")["STAUrl"]?.ToString();
            }
            catch (Exception)
            {
                // Params that are not JSON are the app type's to refuse.
            }
        }

        public abstract void OnAppCreated();

        /// <summary>
        /// The text of a repository file: GET on the files API's address of the file, whose answer carries the
        /// content in base64.
        /// </summary>
        protected string GetGitLabFile(string url, string token)
        {
            var request = new RestRequest(Method.GET);
            request.AddHeader("PRIVATE-TOKEN", token ?? "");
            IRestResponse response = new RestClient(url).Execute(request);
            if (!response.IsSuccessful)
            {
                throw new Exception($"GitLab file {url} not read: {(int)response.StatusCode} {response.Content}");
            }
            JObject file = JObject.Parse(response.Content);
            string content = file["content"]?.ToString() ?? "";
            return file["encoding"]?.ToString() == "base64" ? Encoding.UTF8.GetString(Convert.FromBase64String(content)) : content;
        }

        /// <summary>
        /// Creates the file {folder}/{fileName} on master through the files API (url ends in "/repository/files") and
        /// gives back GitLab's answer.
        /// </summary>
        protected string CreateGitLabFile(string url, string token, string folder, string fileName, string content)
        {
            string filePath = folder + "/" + fileName;
            var request = new RestRequest(Method.POST);
            request.AddHeader("PRIVATE-TOKEN", token ?? "");
            string body = new JObject
            {
                ["branch"] = "master",
                ["content"] = content,
                ["commit_message"] = "Create " + filePath
            }.ToString();
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            IRestResponse response = new RestClient(url + "/" + Uri.EscapeDataString(filePath)).Execute(request);
            if (!response.IsSuccessful)
            {
                throw new Exception($"GitLab file {filePath} not created: {(int)response.StatusCode} {response.Content}");
            }
            return response.Content;
        }
    }
}
