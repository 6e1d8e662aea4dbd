/*
 * Creates deployed app instances for a company and reads back the ones it already has. CreateApp
 * reads its GitLab settings from the SystemSettings table and checks whether the company's folder
 * exists in the repository tree. It then builds an App through AppFactory and calls OnAppCreated.
 * Only when the folder is absent does it register an Argo CD application, and in every
 * non-throwing case it ends by upserting an AppInstances record. GeneratePortMariaDb picks a port
 * no stored instance uses, and the static helpers open their own web clients and database context.
 */
using DomainObject.ViewModel;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.DomainObject;
using FensaTix.Repository.RetailCamControlPanel;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using AccessToken = DataManagerAPI.ViewModels.AccessToken;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;


namespace FensaTix.v3.Domain.Services
{
    public class AppDeploymentManager
    {
        /// <summary>
        /// Created once in the constructor and shared by GetAccessibleApps, GeneratePortMariaDb and
        /// CreateApp.
        /// </summary>
        private readonly RCCP_AppInstanceRepository _appInstanceRepository;
        public AppDeploymentManager()
        {
            _appInstanceRepository = new RCCP_AppInstanceRepository();
        }
        public IEnumerable<AppInstances> GetAccessibleApps(AccessToken accessToken)
        {
            var query = _appInstanceRepository.GetWhere(entity => entity.CompanyId == accessToken.CompanyID);
            return query;
        }

        public static bool CheckGitLabFolderExists(string apiUrl, string accessToken, string folderPath)
        {
            try
            {

                string checkUrl = apiUrl + "?ref=master";
                // The query string is built by plain concatenation, with folderPath appended
                // unencoded; for example folderPath "42" gives "<apiUrl>?ref=master&path=42".
                string apiFolderPath = checkUrl + "&path=" + folderPath;

                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers.Add("Private-Token", accessToken);

                    string response = webClient.DownloadString(apiFolderPath);

                    // The tree endpoint answers with a JSON array, so an empty body or "[]" means
                    // not found and any other text counts as existing.
                    return !string.IsNullOrEmpty(response) && response != "[]";
                }
            }
            catch (WebException webEx)
            {
                HttpWebResponse response = webEx.Response as HttpWebResponse;
                // A 404 status means the folder or project is absent and gives false; other HTTP
                // failures, and failures with no response, are rethrown to the caller.
                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return false; // Folder not found
                }
                else
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Non-web errors are logged and reported as a missing folder, which in CreateApp
                // leads to the Argo CD step.
                Console.WriteLine("Error checking if folder exists: " + ex.Message);
                return false; // Default to false on error
            }
        }

        /// <summary>
        /// Logs in to Argo CD with the stored username and password to get a bearer token, then
        /// posts an Application manifest for the company. It returns true once both POSTs complete
        /// without throwing, and the body of the creation response is not inspected. Any exception
        /// in either step is logged to the console and gives false.
        /// </summary>
        public static bool CallArgoCdCreateApp(Int64 companyID)
        {
            try
            {
                //Prepare
                string token = "";

                var _rccpContext = new RetailCamControlPanelContext();
                // Each setting is looked up by name, and FirstOrDefault gives null when the row is
                // missing.
                string ArgoCdBaseUrl = _rccpContext.SystemSettings.Where(w => w.SettingName == "ArgoCDUrl").Select(y => y.SettingValue).FirstOrDefault();
                string ArgoCdUsername = _rccpContext.SystemSettings.Where(w => w.SettingName == "ArgoCDUsername").Select(y => y.SettingValue).FirstOrDefault();
                string ArgoCdPassword = _rccpContext.SystemSettings.Where(w => w.SettingName == "ArgoCDPassword").Select(y => y.SettingValue).FirstOrDefault();

                //Call Argo CD API Server (authentication)
                using (WebClient _webClient_authentication = new WebClient())
                {
                    var _obj_authentication = new
                    {
                        username = ArgoCdUsername,
                        password = ArgoCdPassword
                    };

                    _webClient_authentication.Headers[HttpRequestHeader.ContentType] = "application/json";
                    string _response_authentication = _webClient_authentication.UploadString(ArgoCdBaseUrl + "/api/v1/session", "POST", _obj_authentication.Serialize());


                    dynamic _responseObject_authentication = Newtonsoft.Json.JsonConvert.DeserializeObject(_response_authentication);
                    // The token comes from the "token" property of the session response and must
                    // be in hand before the second request sends it as a bearer header.
                    token = (string)(_responseObject_authentication.token);
                }

                //Call Argo CD API Server (application creation)
                using (WebClient _webClient_application = new WebClient())
                {
                    // The company ID goes into both the name and the source path, so 42 gives name
                    // "company-42-csp" and path "./42". Sync is automated with prune and selfHeal
                    // off, and the target namespace is created if needed.
                    string _json_application = @"{""apiVersion"":""argoproj.io/v1alpha1"",""kind"":""Application"",""metadata"":{""name"":""company-" + companyID + @"-csp""},""spec"":{""destination"":{""name"":"""",""namespace"":""csp"",""server"":""https://kubernetes.default.svc""},""source"":{""path"":""./" + companyID + @""",""repoURL"":""http://gitserver.example:5151/helmchart/csp.git"",""targetRevision"":""HEAD""},""sources"":[],""project"":""default"",""syncPolicy"":{""automated"":{""prune"":false,""selfHeal"":false},""syncOptions"":[""CreateNamespace=true""]}}}";
                    _webClient_application.Headers[HttpRequestHeader.ContentType] = "application/json";
                    _webClient_application.Headers[HttpRequestHeader.Authorization] = $"Bearer {token}";

                    string _response_application = _webClient_application.UploadString(ArgoCdBaseUrl + "/api/v1/applications", "POST", _json_application);

                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error creating application: " + ex.Message);
                return false; 
            }
        }

        /// <summary>
        /// Draws from 30000 to 32766, since the upper bound of Random.Next is exclusive. It retries
        /// until no stored instance has that number, compared as a string, in MariaDbport, and the
        /// loop does not end while every port in that range is taken.
        /// </summary>
        public int GeneratePortMariaDb()
        {
            Random random = new Random();
            int randomNumber = 0;
            for (;;)
            {
                randomNumber = random.Next(30000, 32767);
                var _entityList = _appInstanceRepository.GetWhere(x => x.MariaDbport == randomNumber.ToString()).ToList(); 
                if (_entityList.Count() == 0) break;
            }

           return randomNumber;
        }

        public async Task<AppInstances> CreateApp(AppVM appVM)
        {
            var _rccpContext = new RetailCamControlPanelContext();
            var GitLabApiBaseUrl = _rccpContext.SystemSettings.Where(w => w.SettingName == "GitLabApiBaseUrl").Select(y => y.SettingValue).FirstOrDefault();
            var gitProjectId = _rccpContext.SystemSettings.Where(w => w.SettingName == "CspGitlabProjectId").Select(y => y.SettingValue).FirstOrDefault();
            var gitLabToken = _rccpContext.SystemSettings.Where(w => w.SettingName == "CspGitlabProjectToken").Select(y => y.SettingValue).FirstOrDefault();

            // The folder checked is the CompanyId as text, the same value used as the Argo CD
            // source path; a non-404 WebException propagates out of CreateApp.
            bool FolderExists = CheckGitLabFolderExists(GitLabApiBaseUrl + "/api/v4/projects/" + gitProjectId + "/repository/tree", gitLabToken, appVM.CompanyId.ToString());
            App appInstance = AppFactory.CreateInstance(appVM);
            // This runs before the Argo CD step, so it has already run when that step throws.
            appInstance.OnAppCreated();

            if (!FolderExists)
            {
                var successArgo = CallArgoCdCreateApp(appVM.CompanyId);
                if (!successArgo)
                {
                    // Throwing here means no AppInstances record is upserted.
                    throw new Exception("Failed call ArgoCD api");
                }

            }

            // The port and YAML location come from the factory-built App, not from appVM; the Url
            // appends ".fensatix.com" to STA_Url, so "shop" becomes "shop.fensatix.com".
            var newAppInstances = new AppInstances()
            {
                Id = appVM.Id,
                CompanyId = appVM.CompanyId,
                AppType = appVM.AppType,
                Name = appVM.Name,
                MariaDbport = appInstance.MariaDbport,
                YamlfileLocation = appInstance.YamlfileLocation,
                CreatedUtcDateTime = DateTime.UtcNow,
                Url = appInstance.STA_Url + ".fensatix.com"

            };


            return _appInstanceRepository.Upsert(newAppInstances);
        }
    }
}
