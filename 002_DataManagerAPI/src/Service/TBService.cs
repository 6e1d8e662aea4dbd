/*
 * Mirrors records from the RetailCamControlPanel database onto a TB server as assets, devices,
 * server-scope attributes and relations, using that server's REST API. Each low-level call first
 * logs in with the tenant account and reads the token from the login response. It then sends one
 * RestSharp request and returns a ResponseVM whose flag is true only on HTTP 200 and whose Message
 * holds the raw body. The bulk import runs in a fixed order: companies, sites and areas per view
 * row, then locations, floor plans, devices, grouping parent areas and finally parent-to-child
 * area relations. Dictionaries filled in the early phases map database ids or names to server
 * entity ids and decide what later phases may link, so the phases cannot be reordered.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Holds no token or cache between calls, so each public method logs in again on its own and
    /// the API methods can be called in any order; the bulk methods keep all their bookkeeping in
    /// locals.
    /// </summary>
    public class TBService : ITBService
    {
        /// <summary>
        /// Only read in this class: the bulk methods query views and tables through it and never
        /// save changes.
        /// </summary>
        private readonly RetailCamControlPanelContext _retailCamControlPanelContext;
        /// <summary>
        /// Read from SystemSettingService when the instance is created. Every request URL is built
        /// by plain concatenation, such as TBUrl + "api/auth/login", so the setting has to carry
        /// its own trailing path separator.
        /// </summary>
        public string TBUrl = SystemSettingService.GetTBServerUrl();
        public TBService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            _retailCamControlPanelContext = retailCamControlPanelContext;
        }
        /// <summary>
        /// Returns TBLoginAPI's result whenever the request is made, so on success Message is the
        /// server's login JSON, which every caller in this class deserialises into
        /// AuthorizeResponseVM to read the token. No token is kept, so each operation costs one
        /// login request plus the request itself.
        /// </summary>
        public ResponseVM TBLoginWithTenantAccount()
        {
            ResponseVM response = new ResponseVM();
            // Set before the try so that a failure while building or serialising the credentials
            // still reports failure; a completed login call replaces this object entirely.
            response.IsSuccessful = false;
            try
            {
                // The password depends on the environment: local debug and staging take one branch
                // and any other environment takes the other. The user name is fixed.
                AuthorizeVM thisLogin = new AuthorizeVM
                {
                    username = "tenant@thingsboard.org",
                    password = Utility.IsLocalDebug() ? "tenant" : FensaTix.Utility.TORTELIOUtility.IsStaging() ? "tenant" : "<TB_TENANT_PASSWORD>"
                };

                // The credentials are serialised to JSON here, and the object returned by
                // TBLoginAPI replaces the one created above, including its flag.
                response = TBLoginAPI(Utility.ConvertModelToString(thisLogin));
            }
            catch (Exception ex)
            {
                // Errors go to a daily file under ErrorLogs named with the UTC date. The
                // serialised exception is also returned in ErrorMessage, so the caller sees it
                // without reading the file.
                Utility.WriteLogs(Utility.ConvertModelToString(ex), @"ErrorLogs\", "TBLoginWithTenantAccount-" + DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log");
                response.ErrorMessage = Utility.ConvertModelToString(ex);
            }
            return response;
        }
        /// <summary>
        /// Posts the given JSON body unchanged to the login endpoint. Only status 200 counts as
        /// success. For any other status the body is still kept in Message, so callers can log the
        /// server's text. RestSharp's Execute usually reports a connection failure as a response
        /// with status 0 instead of throwing, and that ends here as a failure with an empty
        /// Message.
        /// </summary>
        public ResponseVM TBLoginAPI(string body)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                var client = new RestClient(TBUrl + "api/auth/login");
                // A timeout of -1 leaves the request without a client-side time limit, so a server
                // that never answers keeps the calling thread waiting. Every request in this class
                // uses the same setting.
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");

                // With ParameterType.RequestBody the string is sent as the raw request body under
                // the given content type, not as a form field, so the caller must pass JSON that
                // is already serialised.
                request.AddParameter("application/json", body, ParameterType.RequestBody);
                var httpResponse = client.Execute(request);
                // Any status other than 200, including other 2xx codes, is treated as failure.
                response.IsSuccessful = httpResponse.StatusCode == System.Net.HttpStatusCode.OK ? true : false;
                response.Message = httpResponse.Content;
            }
            catch (Exception ex)
            {
                Utility.WriteLogs(Utility.ConvertModelToString(ex), @"ErrorLogs\", "TBLoginAPI-" + DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log");
                response.ErrorMessage = Utility.ConvertModelToString(ex);
            }
            return response;
        }

        /// <summary>
        /// Translates the integer type codes used throughout this class into the entity type
        /// strings the server expects in URL paths and relation payloads. Only 4 yields "DEVICE".
        /// The codes 1, 2, 3, 5 and 6 and every other value, including 0 or negative codes, yield
        /// "ASSET". Example: GetTBEntityType(6) returns "ASSET" and GetTBEntityType(4) returns
        /// "DEVICE".
        /// </summary>
        public string GetTBEntityType(int Type)
        {
            string name = "";

            switch (Type)
            {
                case 1://Company
                case 2://Site
                case 3://Area
                case 5://Location
                case 6://FloorPlan
                    name = "ASSET";
                    break;
                case 4://Device
                    name = "DEVICE";
                    break;
                default:
                    name = "ASSET";
                    break;
            }

            return name;
        }
        /// <summary>
        /// Logs in, then posts the body to the device endpoint when Type is 4 and to the asset
        /// endpoint for every other Type, so here the asset codes only matter as "not 4".
        /// accessToken is used only for devices, where it goes into the query string as given. When
        /// login fails no request is sent, and the freshly constructed response is returned with
        /// neither Message nor ErrorMessage set.
        /// </summary>
        public ResponseVM CreateAssetOrDeviceAPI(int Type, string body, string accessToken = "")
        {
            ResponseVM response = new ResponseVM();
            try
            {
                ResponseVM loginResponse = TBLoginWithTenantAccount();
                // A null here means either the login call failed or its body did not deserialise
                // to a value; in both cases the request below is skipped.
                AuthorizeResponseVM successLogin = loginResponse.IsSuccessful ? JsonConvert.DeserializeObject<AuthorizeResponseVM>(loginResponse.Message) : null;

                if (successLogin != null)
                {
                    string url = "";

                    // Example: Type 4 with accessToken "CAM01" posts to TBUrl +
                    // "api/device?accessToken=CAM01"; Type 1, 2, 3, 5 or 6 posts to TBUrl +
                    // "api/asset".
                    if (Type == 4)
                    {
                        url = "device?accessToken=" + accessToken;
                    }
                    else
                    {
                        url = "asset";
                    }

                    var client = new RestClient(TBUrl + "api/" + url);
                    client.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    // The token from login is sent in the X-Authorization header with the "Bearer
                    // " prefix; every authenticated call in this class uses the same header.
                    request.AddHeader("X-Authorization", "Bearer " + successLogin.token);
                    request.AddHeader("Content-Type", "application/json");
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                    var httpResponse = client.Execute(request);
                    // As in the login call, only 200 is success and Message keeps the body. The
                    // bulk import does not read this result; it judges success by looking the
                    // entity up again by name.
                    response.IsSuccessful = httpResponse.StatusCode == System.Net.HttpStatusCode.OK ? true : false;
                    response.Message = httpResponse.Content;
                }
            }
            catch (Exception ex)
            {
                Utility.WriteLogs(Utility.ConvertModelToString(ex), @"ErrorLogs\", "CreateAssetOrDeviceAPI-" + DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log");
                response.ErrorMessage = Utility.ConvertModelToString(ex);
            }
            return response;
        }

        /// <summary>
        /// Sends the same request as CreateAssetOrDeviceAPI does for a non-device type, posting
        /// straight to the asset endpoint. Unlike that method, its catch only fills ErrorMessage
        /// and writes no error log file.
        /// </summary>
        public ResponseVM CreateAssetAPI(string body)
        {
            ResponseVM response = new ResponseVM();

            try
            {
                ResponseVM loginResponse = TBLoginWithTenantAccount();
                AuthorizeResponseVM successLogin = loginResponse.IsSuccessful ? JsonConvert.DeserializeObject<AuthorizeResponseVM>(loginResponse.Message) : null;

                if (successLogin != null)
                {
                    var client = new RestClient(TBUrl + "api/asset");
                    client.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("X-Authorization", "Bearer " + successLogin.token);
                    request.AddHeader("Content-Type", "application/json");
                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                    var httpResponse = client.Execute(request);
                    response.IsSuccessful = httpResponse.StatusCode == System.Net.HttpStatusCode.OK ? true : false;
                    response.Message = httpResponse.Content;
                }
            }
            catch (Exception ex)
            {
                response.ErrorMessage = Utility.ConvertModelToString(ex);
            }
            return response;
        }
        /// <summary>
        /// Looks up one entity by its exact name through the tenant endpoints: devices for Type 4,
        /// assets for any other Type. On 200, Message holds the entity JSON, from which callers
        /// read id.id. The bulk import treats any other result as "not found yet" and tries to
        /// create the entity.
        /// </summary>
        public ResponseVM GetAssetOrDeviceByNameAPI(int Type, string Name)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                ResponseVM loginResponse = TBLoginWithTenantAccount();
                AuthorizeResponseVM successLogin = loginResponse.IsSuccessful ? JsonConvert.DeserializeObject<AuthorizeResponseVM>(loginResponse.Message) : null;

                if (successLogin != null)
                {
                    string url = "";

                    if (Type == 4)
                    {
                        // The name is escaped before it is appended to the URL, so names containing
                        // characters like '&', '#' or spaces are sent intact.
                        url = "devices?deviceName=" + Uri.EscapeDataString(Name ?? "");
                    }
                    else
                    {
                        url = "assets?assetName=" + Uri.EscapeDataString(Name ?? "");
                    }

                    // Example: Type 3 with Name "Site_12_Area_34" requests TBUrl +
                    // "api/tenant/assets?assetName=Site_12_Area_34"; a null Name is sent as an
                    // empty value.
                    var client = new RestClient(TBUrl + "api/tenant/" + url);
                    client.Timeout = -1;

                    var request = new RestRequest(Method.GET);
                    request.AddHeader("X-Authorization", "Bearer " + successLogin.token);

                    var httpResponse = client.Execute(request);
                    response.IsSuccessful = httpResponse.StatusCode == System.Net.HttpStatusCode.OK ? true : false;
                    response.Message = httpResponse.Content;

                }
            }
            catch (Exception ex)
            {
                Utility.WriteLogs(Utility.ConvertModelToString(ex), @"ErrorLogs\", "GetAssetOrDeviceByNameAPI-" + DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log");
                response.ErrorMessage = Utility.ConvertModelToString(ex);
            }
            return response;
        }

        /// <summary>
        /// Posts the serialised attribute model as server-scope attributes of the entity whose
        /// server id is Id. The entity type in the path comes from GetTBEntityType, so Type has to
        /// match how the entity was created. Example: Type 2 with Id "abc" posts to
        /// "api/plugins/telemetry/ASSET/abc/SERVER_SCOPE".
        /// </summary>
        public ResponseVM AddAttributeAPI(int Type, string Id, string body)
        {
            ResponseVM response = new ResponseVM();

            try
            {
                ResponseVM loginResponse = TBLoginWithTenantAccount();
                AuthorizeResponseVM successLogin = loginResponse.IsSuccessful ? JsonConvert.DeserializeObject<AuthorizeResponseVM>(loginResponse.Message) : null;

                if (successLogin != null)
                {
                    string name = GetTBEntityType(Type);

                    var client = new RestClient(TBUrl + "api/plugins/telemetry/" + name + "/" + Id + "/SERVER_SCOPE");
                    client.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("X-Authorization", "Bearer " + successLogin.token);
                    request.AddHeader("Content-Type", "application/json");

                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                    var httpResponse = client.Execute(request);
                    response.IsSuccessful = httpResponse.StatusCode == System.Net.HttpStatusCode.OK ? true : false;
                    response.Message = httpResponse.Content;
                }
            }
            catch (Exception ex)
            {
                Utility.WriteLogs(Utility.ConvertModelToString(ex), @"ErrorLogs\", "AddAttributeAPI-" + DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log");
                response.ErrorMessage = Utility.ConvertModelToString(ex);
            }
            return response;
        }

        /// <summary>
        /// Posts a serialised CreateRelationPayload (from, to and an optional additionalInfo) to
        /// the relation endpoint. Exceptions only fill ErrorMessage and nothing is written to an
        /// error log file here, so callers record failures themselves.
        /// </summary>
        public ResponseVM CreateRelationAPI(string body)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                ResponseVM loginResponse = TBLoginWithTenantAccount();
                AuthorizeResponseVM successLogin = loginResponse.IsSuccessful ? JsonConvert.DeserializeObject<AuthorizeResponseVM>(loginResponse.Message) : null;

                if (successLogin != null)
                {
                    var client = new RestClient(TBUrl + "api/relation");
                    client.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("X-Authorization", "Bearer " + successLogin.token);
                    request.AddHeader("Content-Type", "application/json");

                    request.AddParameter("application/json", body, ParameterType.RequestBody);
                    var httpResponse = client.Execute(request);
                    response.IsSuccessful = httpResponse.StatusCode == System.Net.HttpStatusCode.OK ? true : false;
                    response.Message = httpResponse.Content;
                }
            }
            catch (Exception ex)
            {
                response.ErrorMessage = Utility.ConvertModelToString(ex);
            }
            return response;
        }
        /// <summary>
        /// Deletes the relations of one entity identified by its server id, with the entity type
        /// derived from type through GetTBEntityType. Example: entityId "abc" with type 4 sends
        /// DELETE to "api/relations?entityId=abc&amp;entityType=DEVICE". Both values go into the
        /// query as given.
        /// </summary>
        public ResponseVM DeleteRelationAPI(string entityId, int type)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                ResponseVM loginResponse = TBLoginWithTenantAccount();
                AuthorizeResponseVM successLogin = loginResponse.IsSuccessful ? JsonConvert.DeserializeObject<AuthorizeResponseVM>(loginResponse.Message) : null;

                if (successLogin != null)
                {
                    var client = new RestClient(TBUrl + "api/relations?entityId=" + entityId + "&entityType=" + GetTBEntityType(type));
                    client.Timeout = -1;

                    var request = new RestRequest(Method.DELETE);
                    request.AddHeader("X-Authorization", "Bearer " + successLogin.token);

                    var httpResponse = client.Execute(request);
                    response.IsSuccessful = httpResponse.StatusCode == System.Net.HttpStatusCode.OK ? true : false;
                    response.Message = httpResponse.Content;
                }
            }
            catch (Exception ex)
            {
                response.ErrorMessage = Utility.ConvertModelToString(ex);
            }
            return response;
        }
        /// <summary>
        /// Creates one device per camera serial, in parallel, and writes a success list and a
        /// failure list to files. The returned response is filled only when loading the cameras or
        /// running the loop throws.
        /// </summary>
        public ResponseVM BukImportCreateDevice()
        {
            ResponseVM response = new ResponseVM();

            try
            {
                // Only Serial and CameraName are projected into new Ffcameras objects. Rows with a
                // null or empty serial are excluded because the serial becomes both the device
                // name and its access token.
                List<Ffcameras> AllData = _retailCamControlPanelContext.Ffcameras.Where(w => w.Serial != null && w.Serial != "").Select(s => new Ffcameras { Serial = s.Serial, CameraName = s.CameraName }).ToList();
                string SuccessFileContent = "";
                string FailFileContent = "";
                // The two strings are shared by all parallel iterations; every update of them and
                // every file write happens inside a lock on this object.
                object fileLock = new object();

                // The async lambda contains no await, so each body runs to completion
                // synchronously on its worker thread, and Parallel.ForEach returns only after all
                // cameras are processed. Each body makes its own login and create request, so N
                // cameras cost 2N HTTP calls.
                Parallel.ForEach(AllData, async x =>
                {
                    CreateDevicePayload payload = new CreateDevicePayload
                    {
                        name = x.Serial
                    };

                    // The serial is used as both the device name in the payload and the access
                    // token in the URL.
                    ResponseVM response = CreateAssetOrDeviceAPI(4, Utility.ConvertModelToString(payload), x.Serial);

                    // The texts grow with each result, and the whole accumulated text is passed to
                    // WriteToFile every time; after three successes the success content holds
                    // three serial lines. The lock keeps concurrent updates from being lost or
                    // interleaved.
                    lock (fileLock)
                    {
                        if (response.IsSuccessful)
                        {
                            SuccessFileContent += x.Serial + Environment.NewLine;
                            Utility.WriteToFile("CreateDeviceSuccessLog", SuccessFileContent, "txt", Utility.GeneratedFilePath());
                        }
                        else
                        {
                            FailFileContent += x.Serial + Environment.NewLine;
                            // A failure entry holds four lines: the serial, the serialised
                            // Message, the serialised ErrorMessage and a blank separator line.
                            FailFileContent += Utility.ConvertModelToString(response.Message) + Environment.NewLine;
                            FailFileContent += Utility.ConvertModelToString(response.ErrorMessage) + Environment.NewLine;
                            FailFileContent += Environment.NewLine;
                            Utility.WriteToFile("CreateDeviceFailLog", FailFileContent, "txt", Utility.GeneratedFilePath());
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                response.ErrorMessage = Utility.ConvertModelToString(ex);
            }
            return response;
        }

        /// <summary>
        /// Copies the company, site, area and device hierarchy of one company, or of all companies
        /// when companyId is 0, to the server. Every entity is found by name or created, given
        /// attributes and linked. Failures are recorded in a fail log and the run continues. The
        /// result is successful whenever all phases finish without an exception reaching the outer
        /// catch, even if individual server calls failed.
        /// </summary>
        public ResponseVM BulkImportMinimumDataToTB(long companyId)
        {
            ResponseVM response = new ResponseVM();
            string FailLogFileName = "";
            string FailLogFileContent = "";
            try
            {
                //Generate log file
                string logFilePath = Utility.Root() + "InfoLogs" + Path.DirectorySeparatorChar; // was @"InfoLogs\": on Linux that wrote a file named "InfoLogs\..." beside the folder
                // The name carries the UTC time to the second, so each run gets its own file
                // unless two runs start in the same second, in which case both append to one file.
                string logFileName = "BulkImportMinimumDataToTB-" + DateTime.UtcNow.ToString("yyyy-MM-dd HH-mm-ss") + ".log";

                // The directory is created first because File.Create and StreamWriter throw when
                // the folder does not exist.
                Utility.CreateMultipleDirectoryIfNotExists(logFilePath);
                if (!File.Exists(logFilePath + logFileName))
                    File.Create(logFilePath + logFileName).Close();

                // Opened in append mode and closed only after the last phase. It records progress
                // markers; failures go to the separate fail log file instead.
                StreamWriter sw = new StreamWriter(logFilePath + logFileName, true);

                //Start API
                sw.WriteLine("Start of API");
                // All ROI rows are loaded once; ConstructROIInfo filters this list by area and
                // camera for each device.
                List<Roiview> RoiDataList = _retailCamControlPanelContext.Roiview.ToList();
                //Get all data from view 
                List<CompanySiteAreaDeviceView> CompanySiteAreaDeviceList = new List<CompanySiteAreaDeviceView>();
                // companyId 0 selects every row of the view; any other value restricts the run to
                // that company. The descending CompanyId order is the order in which rows are
                // processed in the first phase and the device phase.
                if (companyId == 0)
                {
                    CompanySiteAreaDeviceList = _retailCamControlPanelContext.CompanySiteAreaDeviceView.OrderByDescending(o => o.CompanyId).ToList();
                }
                else
                {
                    CompanySiteAreaDeviceList = _retailCamControlPanelContext.CompanySiteAreaDeviceView.Where(w => w.CompanyId == companyId).OrderByDescending(o => o.CompanyId).ToList();
                }

                // AreaId is nullable here: OfType<long> drops null values and Distinct removes
                // repeats, giving the ids of areas flagged as existing.
                List<long> areaIds = CompanySiteAreaDeviceList.Where(w => w.IsAreaExist == true).Select(s => s.AreaId).OfType<long>().Distinct().ToList(); //used for area grouping
                // Groupings whose child is one of those areas. Their parent ids, below, select the
                // parent areas handled in the grouping phase.
                List<AreaGroupingConfigurations> allAreaGroups = _retailCamControlPanelContext.AreaGroupingConfigurations.Where(w => areaIds.Contains(w.ChildAreaId)).ToList();
                List<long> parentIds = allAreaGroups.Select(s => s.ParentAreaId).ToList(); //used to calculate all area grouping
                // Only parent areas that are not deleted get a server asset. A grouping whose
                // parent is not in this list is skipped when parent-to-child relations are made.
                List<Ffareas> allFfareas = _retailCamControlPanelContext.Ffareas.Where(w => parentIds.Contains(w.Id) && w.IsDeleted == false).ToList(); //used for area grouping
                // Not made distinct; it is only used with Contains, so repeated company ids do not
                // change any result.
                List<long> companyIds = CompanySiteAreaDeviceList.Select(s => s.CompanyId).ToList(); //used for company level settings

                //Get all data per view fetch
                int checkCount = 0;

                //setup nuber of records per view fetch
                int takeRecord = 50;

                // Store previously added Company Site Area Device id and name, avoid look up API again
                Dictionary<long, string> companyIdTBId = new Dictionary<long, string>();
                // Each map keeps the first server id seen for a key, because every Add is guarded
                // by ContainsKey. siteIdTBId is keyed by BranchId, while areaIdTBId is keyed by
                // area name, so areas that share a name share one entry.
                Dictionary<long, string> siteIdTBId = new Dictionary<long, string>();
                Dictionary<string, string> areaIdTBId = new Dictionary<string, string>();

                //fetch number of records per view fetch
                int pages = (CompanySiteAreaDeviceList.Count() % takeRecord == 0) ? CompanySiteAreaDeviceList.Count() / takeRecord : (CompanySiteAreaDeviceList.Count() / takeRecord) + 1;
                List<List<CompanySiteAreaDeviceView>> companySiteAreaDeviceViews = new List<List<CompanySiteAreaDeviceView>>();
                // Splits the rows into pages of takeRecord rows. Example: 120 rows give 120 % 50 =
                // 20, so pages = 120 / 50 + 1 = 3, holding 50, 50 and 20 rows. 100 rows give
                // exactly 2 pages, and 0 rows give none, so the first phase then does nothing.
                for (int i = 0; i < pages; i++)
                {
                    List<CompanySiteAreaDeviceView> thisCompanySiteAreaDeviceList = CompanySiteAreaDeviceList.Skip(takeRecord * i).Take(takeRecord).ToList(); //Get top 50 records
                    companySiteAreaDeviceViews.Add(thisCompanySiteAreaDeviceList);
                }

                //Import data done from previous session
                Utility.ConvertFileContentToObjects<CompanySiteAreaDeviceView> convertFileContentToObjects = new Utility.ConvertFileContentToObjects<CompanySiteAreaDeviceView>();
                // Device rows written by earlier runs are kept in this file under the
                // generated-files path. They are loaded so that new rows are added to them rather
                // than replacing them.
                string importedDataFileLoc = Utility.GeneratedFilePath() + "TBImportedData.txt";
                List<CompanySiteAreaDeviceView> TBImportedDataList = File.Exists(importedDataFileLoc) ? convertFileContentToObjects.MapContentToObjects(importedDataFileLoc) : new List<CompanySiteAreaDeviceView>();
                List<string> serials = CompanySiteAreaDeviceList.Select(s => s.Serial).Distinct().ToList();
                // Floor plan placements for the serials in this run; the device phase reads each
                // serial's device id and floor plan id from here.
                List<DevicePlots> devicePlots = _retailCamControlPanelContext.DevicePlots.Where(w => serials.Contains(w.DeviceSerial)).ToList();

                sw.WriteLine("\nStart of Company, Site, Area");
                //Insert Company, Site, Area
                companySiteAreaDeviceViews.ForEach(thisCompanySiteAreaDeviceList =>
                {
                    // The cast makes each row body an async void lambda. It contains no await, so
                    // every row still runs to completion in turn. Any exception in a row is
                    // caught and written to the fail log, and that row is skipped.
                    thisCompanySiteAreaDeviceList.ForEach((Action<CompanySiteAreaDeviceView>)(async x =>
                    {
                        // The maps keep any entries a row added before it threw, so later phases
                        // can still link to a company even when that row's site step failed.
                        try
                        {
                            // Example: company 7, branch 12, area 34 and camera 56 give
                            // "Log-7_12_34_56-failed". The variable is shared, and the later
                            // phases never set it, so they write to the name left by the last row
                            // processed here.
                            FailLogFileName = "Log-" + x.CompanyId + "_" + x.BranchId + "_" + x.AreaId + "_" + x.CameraId + "-failed";
                            // These lookups use the current page's branch ids together with the
                            // run-wide areaIds and companyIds, and they are queried again for each
                            // row of the page.
                            List<long> branchIds = thisCompanySiteAreaDeviceList.Select(s => s.BranchId).Distinct().ToList(); //used for work week calculation
                            // Hours are loaded for a page branch or for any area in areaIds; the
                            // site step later keeps only rows with AreaId 0.
                            List<FfbranchOperatingHours> allFfbranchOperatingHours = _retailCamControlPanelContext.FfbranchOperatingHours.Where(w => branchIds.Contains(w.BranchId) || areaIds.Contains(w.AreaId)).ToList(); //used to get site operating hours
                            List<CompanySettings> allCompanySettings = _retailCamControlPanelContext.CompanySettings.Where(w => companyIds.Contains(w.CompanyId)).ToList(); //used to get FirstDayOfWeek                            
                            List<SiteGroupLinks> allSiteGroupLinks = _retailCamControlPanelContext.SiteGroupLinks.Where(w => branchIds.Contains(w.BranchId)).ToList(); //used to get SiteGroupLinks
                            // Only site groups that are not deleted and are linked to one of the
                            // page's branches are kept.
                            List<SiteGroups> allSiteGroups = _retailCamControlPanelContext.SiteGroups.Where(w => w.IsDeleted == false && allSiteGroupLinks.Select(s => s.SiteGroupId).Contains(w.Id)).ToList(); //used to get SiteGroups
                            List<WorkWeekConfigurations> allWorkWeekConfigurations = _retailCamControlPanelContext.WorkWeekConfigurations.Where(w => companyIds.Contains(w.CompanyId)).ToList(); //used to get WorkWeekConfigurations

                            sw.WriteLine("Company: " + (x.CompanyNames));
                            //Check and create if not exists
                            ResponseVM companyRes = GetAssetOrDeviceByNameAPI(1, x.CompanyNames);
                            // checkCount is one variable shared by every retry loop in this
                            // method, so it is reset to 0 before each loop.
                            checkCount = 0;
                            // The loop creates the entity and looks it up again, at most three
                            // times. Example: the first lookup fails, the create is sent and the
                            // second lookup returns 200, so the loop ends with checkCount 1. The
                            // create result itself is never checked; only the repeated lookup
                            // decides success.
                            while (!companyRes.IsSuccessful && checkCount < 3) //if not successful, retry 3 times
                            {
                                if (!companyRes.IsSuccessful)
                                {
                                    CreateAssetPayload companyAssetObj = new CreateAssetPayload
                                    {
                                        name = x.CompanyNames,
                                        type = "Company"
                                    };
                                    ResponseVM createCompanyRes = CreateAssetOrDeviceAPI(1, Utility.ConvertModelToString(companyAssetObj));
                                    companyRes = GetAssetOrDeviceByNameAPI(1, x.CompanyNames);
                                }
                                checkCount++;
                            }

                            // If the company still cannot be found after the retries, this row's
                            // site and area steps are skipped and only the company failure is
                            // logged.
                            if (companyRes.IsSuccessful)
                            {
                                // The lookup body is the entity JSON; id.id is the server's entity
                                // id string, which is used for attributes, relations and the maps.
                                GetAssetOrDeviceSuccessResponse successCompanyRes = JsonConvert.DeserializeObject<GetAssetOrDeviceSuccessResponse>(companyRes.Message);
                                if (successCompanyRes != null)
                                {
                                    //Check and add attributes
                                    string companyTBId = successCompanyRes.id.id;
                                    // Only the first row of a company records its server id; later
                                    // rows of the same company leave the entry as it is.
                                    if (!companyIdTBId.ContainsKey(x.CompanyId))
                                    {
                                        companyIdTBId.Add(x.CompanyId, companyTBId);
                                    }

                                    CompanyAttribute companyAttribute = new CompanyAttribute
                                    {
                                        CompanyId = x.CompanyId,
                                        CompanyName = x.CompanyName,
                                        CompanyCode = x.CompanyCode
                                    };
                                    // The attributes are posted again for every row of the same
                                    // company. A failure here is logged but does not stop the site
                                    // step.
                                    ResponseVM addCompanyAttributeRes = AddAttributeAPI(1, companyTBId, Utility.ConvertModelToString(companyAttribute));
                                    if (!addCompanyAttributeRes.IsSuccessful)
                                    {
                                        FailLogFileContent += "Unable to add attribute to Company" + Environment.NewLine;
                                        FailLogFileContent += "AddCompanyAttributeResponse = " + Utility.ConvertModelToString(addCompanyAttributeRes) + Environment.NewLine;
                                        // Every failure write passes the whole fail text gathered
                                        // so far, so the file under the current name holds all
                                        // failures of the run up to this point, not just this
                                        // row's.
                                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                    }

                                    //Check and create if not exists
                                    sw.WriteLine("Site: " + (x.BranchNames));
                                    // The site is found by BranchNames, the same name used to
                                    // create it below, so that name is what identifies a site on
                                    // the server.
                                    ResponseVM siteRes = GetAssetOrDeviceByNameAPI(2, x.BranchNames);
                                    checkCount = 0;
                                    while (!siteRes.IsSuccessful && checkCount < 3) //if not successful, retry 3 times
                                    {
                                        if (!siteRes.IsSuccessful)
                                        {
                                            CreateAssetPayload siteAssetObj = new CreateAssetPayload
                                            {
                                                name = x.BranchNames,
                                                type = "Site"
                                            };
                                            ResponseVM createSiteRes = CreateAssetOrDeviceAPI(2, Utility.ConvertModelToString(siteAssetObj));
                                            siteRes = GetAssetOrDeviceByNameAPI(2, x.BranchNames);
                                        }
                                        checkCount++;
                                    }

                                    // After three failed attempts the site is given up for this
                                    // row: the serialised lookup response is logged and the area
                                    // step is skipped.
                                    if (siteRes.IsSuccessful)
                                    {
                                        GetAssetOrDeviceSuccessResponse successSiteRes = JsonConvert.DeserializeObject<GetAssetOrDeviceSuccessResponse>(siteRes.Message);
                                        if (successSiteRes != null)
                                        {
                                            //Check and add attributes
                                            if (!siteIdTBId.ContainsKey(x.BranchId))
                                            {
                                                siteIdTBId.Add(x.BranchId, successSiteRes.id.id);
                                            }
                                            // siteTBId comes from this row's lookup rather than
                                            // from the map, so it is set even when the map already
                                            // held an entry for the branch.
                                            string siteTBId = successSiteRes.id.id;

                                            // Will hold seven keys, "0" to "6", one per day of the
                                            // week, each with a list of that day's operating-hour
                                            // entries.
                                            Dictionary<string, List<object>> operatingHours = new Dictionary<string, List<object>>();
                                            // Indexed 0 to 6 in DayOfWeek order, with 0 for
                                            // Sunday. Every day starts as a weekday until one of
                                            // the rules below clears it.
                                            List<bool> thisIsWeekDays = new List<bool>() { true, true, true, true, true, true, true };

                                            SiteGroupLinks thisSiteGroupLinks = allSiteGroupLinks.Where(w => w.BranchId == x.BranchId).FirstOrDefault();
                                            // Only the branch's first site group link is used. Its
                                            // group's SettingValue JSON, if that group is not
                                            // deleted, may carry a work-week configuration.
                                            string thisSiteGroupSettingValue = !thisSiteGroupLinks.IsNullOrEmpty() ? allSiteGroups.Where(w => w.Id == thisSiteGroupLinks.SiteGroupId).Select(s => s.SettingValue).FirstOrDefault() : null;
                                            List<WorkWeekConfigurations> siteGroupWorkWeekConfigurations = allWorkWeekConfigurations.Where(w => w.CompanyId == x.CompanyId).ToList();

                                            // Weekday flags come from the first source that has
                                            // data: the site group's WorkWeekConfiguration, then
                                            // the company's WorkWeekConfigurations rows, then the
                                            // company's FirstDayOfWeek setting. When none of them
                                            // has data, all seven days stay weekdays.
                                            if (!thisSiteGroupSettingValue.IsNullOrEmpty() && !JsonConvert.DeserializeObject<SiteGroupSettingValue>(thisSiteGroupSettingValue).IsNullOrEmpty() && !JsonConvert.DeserializeObject<SiteGroupSettingValue>(thisSiteGroupSettingValue).WorkWeekConfiguration.IsNullOrEmpty())
                                            {
                                                List<SiteGroupWorkWeekConfiguration> thisWorkWeekConfigurations = JsonConvert.DeserializeObject<SiteGroupSettingValue>(thisSiteGroupSettingValue).WorkWeekConfiguration;
                                                thisWorkWeekConfigurations.ForEach(wwc =>
                                                {
                                                    // Entries whose DayOfWeek is outside 0 to 6 are
                                                    // ignored instead of throwing on the index. Days
                                                    // without an entry keep their default of true.
                                                    if (wwc.DayOfWeek >= 0 && wwc.DayOfWeek < 7) { thisIsWeekDays[wwc.DayOfWeek] = wwc.IsWeekday; }
                                                });
                                            }
                                            else
                                            {
                                                if (siteGroupWorkWeekConfigurations.Count() > 0)
                                                {
                                                    siteGroupWorkWeekConfigurations.ForEach(wwc =>
                                                    {
                                                        if (wwc.DayOfWeek >= 0 && wwc.DayOfWeek < 7) { thisIsWeekDays[wwc.DayOfWeek] = wwc.IsWeekday; }
                                                    });
                                                }
                                                else
                                                {
                                                    // Used only when neither work-week source has data;
                                                    // it marks the last two days of the company's week
                                                    // as non-weekdays.
                                                    string firstDayOfWeek = allCompanySettings.Where(w => w.CompanyId == x.CompanyId).Select(s => s.FirstDayOfWeek).FirstOrDefault();
                                                    if (!firstDayOfWeek.IsNullOrEmpty())
                                                    {
                                                        // Enum.Parse is case-sensitive and expects a
                                                        // DayOfWeek name such as "Monday". An unrecognised
                                                        // value throws, which ends this row in its catch.
                                                        int firstDayIndex = (int)Enum.Parse(typeof(DayOfWeek), firstDayOfWeek);
                                                        // Example: "Monday" gives index 1, so (1 + 5) % 7 =
                                                        // 6 clears Saturday and (1 + 6) % 7 = 0 clears
                                                        // Sunday. "Sunday" gives 0 and clears 5 and 6,
                                                        // Friday and Saturday.
                                                        thisIsWeekDays[(firstDayIndex + 5) % 7] = false;
                                                        thisIsWeekDays[(firstDayIndex + 6) % 7] = false;
                                                    }
                                                }
                                            }

                                            // Every day gets a key even when it has no hours, so a
                                            // day without rows is sent as an empty list.
                                            for (int dayOfWeek = 0; dayOfWeek < 7; dayOfWeek++) //setup 7 days in a week
                                            {
                                                // AreaId 0 selects the branch's own hours; rows for
                                                // specific areas were loaded too but are left out
                                                // here. Day is compared with the same 0 to 6 index
                                                // as the weekday flags.
                                                List<FfbranchOperatingHours> allWeekOperatingHours = allFfbranchOperatingHours.Where(w => w.BranchId == x.BranchId && w.AreaId == 0 && w.Day == dayOfWeek).ToList(); //Store 7 days operating hours of each Site
                                                operatingHours.Add(dayOfWeek.ToString(), new List<object>()); //setup 7 keys
                                                foreach (FfbranchOperatingHours thisBranchOperatingHours in allWeekOperatingHours) //Setup operating hours of each day in a week
                                                {
                                                    // Each entry repeats the day index and that day's
                                                    // weekday flag. Times keep their date part and are
                                                    // formatted as "yyyy-MM-dd HH:mm".
                                                    operatingHours[dayOfWeek.ToString()].Add(new
                                                    {
                                                        dayOfWeek,
                                                        startTime = thisBranchOperatingHours.StartTime.ToString("yyyy-MM-dd HH:mm"),
                                                        endTime = thisBranchOperatingHours.EndTime.ToString("yyyy-MM-dd HH:mm"),
                                                        isDayOff = thisBranchOperatingHours.IsDayOff,
                                                        isWeekday = thisIsWeekDays[dayOfWeek],
                                                        isPreset = false
                                                    });
                                                }
                                            }
                                            // Id is the branch id as a string, sent alongside the
                                            // numeric SiteId.
                                            SiteAttribute siteAttribute = new SiteAttribute
                                            {
                                                Id = x.BranchId.ToString(),
                                                SiteId = x.BranchId,
                                                SiteName = x.BranchName,
                                                SiteCode = x.BranchCode,
                                                OperatingHours = operatingHours
                                            };
                                            ResponseVM addSiteAttributeRes = AddAttributeAPI(2, siteTBId, Utility.ConvertModelToString(siteAttribute));
                                            if (!addSiteAttributeRes.IsSuccessful)
                                            {
                                                FailLogFileContent += "Unable to add attribute to Site" + Environment.NewLine;
                                                FailLogFileContent += "AddSiteAttributeResponse = " + Utility.ConvertModelToString(addSiteAttributeRes) + Environment.NewLine;
                                                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                            }

                                            //Add Site and Company relation
                                            CreateRelationPayload relationPayload = new CreateRelationPayload
                                            {
                                                from = new EntityVM
                                                {
                                                    id = companyTBId,
                                                    entityType = GetTBEntityType(1)
                                                },
                                                to = new EntityVM
                                                {
                                                    id = siteTBId,
                                                    entityType = GetTBEntityType(2)
                                                }
                                            };

                                            // Links the company to the site, both as assets. The
                                            // call is repeated for every row of the site, and a
                                            // failure is only logged.
                                            ResponseVM createCompanySiteRes = CreateRelationAPI(Utility.ConvertModelToString(relationPayload));
                                            if (!createCompanySiteRes.IsSuccessful)
                                            {
                                                FailLogFileContent += "Unable to add relation to Company and Site" + Environment.NewLine;
                                                FailLogFileContent += "CreateCompanySiteResponse = " + Utility.ConvertModelToString(createCompanySiteRes) + Environment.NewLine;
                                                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                            }

                                            //Check and create if not exists
                                            sw.WriteLine("Area: " + (x.AreaNames));
                                            // Areas in this phase are found and created by the
                                            // row's AreaNames, and the area map is keyed by that
                                            // same name.
                                            ResponseVM areaRes = GetAssetOrDeviceByNameAPI(3, x.AreaNames);
                                            checkCount = 0;
                                            while (!areaRes.IsSuccessful && checkCount < 3) //if not successful, retry 3 times
                                            {
                                                if (!areaRes.IsSuccessful)
                                                {
                                                    CreateAssetPayload areaAssetObj = new CreateAssetPayload
                                                    {
                                                        name = x.AreaNames,
                                                        type = "Area"
                                                    };

                                                    ResponseVM createAreaRes = CreateAssetOrDeviceAPI(3, Utility.ConvertModelToString(areaAssetObj));
                                                    areaRes = GetAssetOrDeviceByNameAPI(3, x.AreaNames);
                                                }
                                                checkCount++;
                                            }

                                            // As for sites, an area that is still not found after
                                            // the retries is logged with the serialised response,
                                            // and the row ends here.
                                            if (areaRes.IsSuccessful)
                                            {
                                                GetAssetOrDeviceSuccessResponse successAreaRes = JsonConvert.DeserializeObject<GetAssetOrDeviceSuccessResponse>(areaRes.Message);
                                                if (successAreaRes != null)
                                                {
                                                    if (!areaIdTBId.ContainsKey(x.AreaNames))
                                                    {
                                                        areaIdTBId.Add(x.AreaNames, successAreaRes.id.id);
                                                    }
                                                    string areaTBId = successAreaRes.id.id;

                                                    // IsAreaExist and AreaId are converted from their
                                                    // string forms. When the area is not flagged as
                                                    // existing, the attribute below sends 0 and an empty
                                                    // name instead of the row's values.
                                                    bool thisIsExist = Utility.ConvertToBoolean(x.IsAreaExist.ToString());
                                                    long thisAreaId = Utility.ConvertToInt64(x.AreaId.ToString());
                                                    AreaAttribute areaAttribute = new AreaAttribute
                                                    {
                                                        Id = thisIsExist ? thisAreaId.ToString() : "0",  //Setup 0 if not exists
                                                        AreaId = thisIsExist ? thisAreaId : 0, //Setup 0 if not exists
                                                        AreaName = thisIsExist ? x.AreaName : "" //Setup empty if not exists
                                                    };
                                                    ResponseVM addAreaAttributeRes = AddAttributeAPI(3, areaTBId, Utility.ConvertModelToString(areaAttribute));
                                                    if (!addAreaAttributeRes.IsSuccessful)
                                                    {
                                                        FailLogFileContent += "Unable to add attribute to Area" + Environment.NewLine;
                                                        FailLogFileContent += "AddAreaAttributeResponse = " + Utility.ConvertModelToString(addAreaAttributeRes) + Environment.NewLine;
                                                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                                    }

                                                    //Add Area and Site relation
                                                    CreateRelationPayload areaRelationPayload = new CreateRelationPayload
                                                    {
                                                        from = new EntityVM
                                                        {
                                                            id = siteTBId,
                                                            entityType = GetTBEntityType(2)
                                                        },
                                                        to = new EntityVM
                                                        {
                                                            id = areaTBId,
                                                            entityType = GetTBEntityType(3)
                                                        }
                                                    };

                                                    // Links the site to the area, both as assets; a
                                                    // failure is logged and the row is complete either
                                                    // way.
                                                    ResponseVM createSiteAreaRes = CreateRelationAPI(Utility.ConvertModelToString(areaRelationPayload));
                                                    if (!createSiteAreaRes.IsSuccessful)
                                                    {
                                                        FailLogFileContent += "Unable to add relation to Site and Area" + Environment.NewLine;
                                                        FailLogFileContent += "CreateSiteAreaResponse = " + Utility.ConvertModelToString(createSiteAreaRes) + Environment.NewLine;
                                                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                                    }
                                                }
                                                else
                                                {
                                                    FailLogFileContent += "Unable to map Area Response to TBArea" + Environment.NewLine;
                                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                                }
                                            }
                                            else
                                            {
                                                FailLogFileContent += "Unable to get Area" + Environment.NewLine;
                                                FailLogFileContent += "AreaResponse = " + Utility.ConvertModelToString(areaRes) + Environment.NewLine;
                                                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                            }
                                        }
                                        else
                                        {
                                            FailLogFileContent += "Unable to map Site Response to TBSite" + Environment.NewLine;
                                            Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                        }
                                    }
                                    else
                                    {
                                        FailLogFileContent += "Unable to get Site" + Environment.NewLine;
                                        FailLogFileContent += "SiteResponse = " + Utility.ConvertModelToString(siteRes) + Environment.NewLine;
                                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                    }
                                }
                                else
                                {
                                    FailLogFileContent += "Unable to map Company Response to TBCompany" + Environment.NewLine;
                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                }
                            }
                            else
                            {
                                FailLogFileContent += "Unable to get Company" + Environment.NewLine;
                                FailLogFileContent += "CompanyResponse = " + Utility.ConvertModelToString(companyRes) + Environment.NewLine;
                                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                            }
                        }
                        catch (Exception ex)
                        {
                            // The serialised exception is appended to the shared fail text, and
                            // the whole text is written to the file named for this row.
                            FailLogFileContent += "Exception = " + Utility.ConvertModelToString(ex) + Environment.NewLine;
                            Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                        }
                    }));
                });

                // Locations, floor plans and devices are processed only after every page of the
                // first phase has run, because they link to the company and site ids recorded
                // there.
                sw.WriteLine("\n\nStart of Location");
                //Locations:
                List<Locations> allLocations = _retailCamControlPanelContext.Locations.Where(w => companyIds.Contains(w.CompanyId) && w.IsDeleted == false).ToList();
                // Each non-deleted location of the run's companies is handled once, in the order
                // the query returned them.
                allLocations.ForEach(location =>
                {
                    //Check and create if not exists
                    sw.WriteLine("location: " + location.Id);
                    // A location whose company was not resolved in the first phase is skipped
                    // without a log entry.
                    if (companyIdTBId.ContainsKey(location.CompanyId))
                    {
                        // The asset name is "Location_" plus the location id, for example
                        // "Location_9"; that name is the only key used to find the location again.
                        ResponseVM thisLocationRes = GetAssetOrDeviceByNameAPI(5, "Location_" + location.Id);
                        checkCount = 0;
                        while (!thisLocationRes.IsSuccessful && checkCount < 3) //if not successful, retry 3 times
                        {
                            if (!thisLocationRes.IsSuccessful)
                            {
                                CreateAssetPayload thisLocationAssetObj = new CreateAssetPayload
                                {
                                    name = "Location_" + location.Id,
                                    type = "Location"
                                };
                                // Code 2 only makes CreateAssetOrDeviceAPI post to the asset
                                // endpoint, as any non-device code does; the payload's type field
                                // is "Location".
                                ResponseVM createlocationRes = CreateAssetOrDeviceAPI(2, Utility.ConvertModelToString(thisLocationAssetObj));
                                thisLocationRes = GetAssetOrDeviceByNameAPI(5, "Location_" + location.Id);
                            }
                            checkCount++;
                        }

                        if (thisLocationRes.IsSuccessful)
                        {
                            GetAssetOrDeviceSuccessResponse successlocationRes = JsonConvert.DeserializeObject<GetAssetOrDeviceSuccessResponse>(thisLocationRes.Message);
                            if (successlocationRes != null)
                            {
                                //Check and add attributes
                                string locationTBId = successlocationRes.id.id;

                                LocationAttribute locationAttribute = new LocationAttribute
                                {
                                    LocationId = location.Id.ToString(),
                                    LocationName = location.Name
                                };
                                ResponseVM addLocationAttributeRes = AddAttributeAPI(5, locationTBId, Utility.ConvertModelToString(locationAttribute));
                                if (!addLocationAttributeRes.IsSuccessful)
                                {
                                    FailLogFileContent += "Unable to add attribute to Location" + Environment.NewLine;
                                    FailLogFileContent += "addLocationAttributeResponse = " + Utility.ConvertModelToString(addLocationAttributeRes) + Environment.NewLine;
                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                }

                                // Checked again before indexing the map, because indexing a key
                                // that is not present throws KeyNotFoundException.
                                if (companyIdTBId.ContainsKey(location.CompanyId))
                                {
                                    CreateRelationPayload createRelationPayload = new CreateRelationPayload
                                    {
                                        from = new EntityVM
                                        {
                                            id = companyIdTBId[location.CompanyId],
                                            entityType = GetTBEntityType(1)
                                        },
                                        to = new EntityVM
                                        {
                                            id = locationTBId,
                                            entityType = GetTBEntityType(5)
                                        }
                                    };

                                    // Links the company to the location; a failure is logged and
                                    // the next location still runs.
                                    ResponseVM createCompanySiteRes = CreateRelationAPI(Utility.ConvertModelToString(createRelationPayload));
                                    if (!createCompanySiteRes.IsSuccessful)
                                    {
                                        FailLogFileContent += "Unable to add relation to Company and Location" + Environment.NewLine;
                                        FailLogFileContent += "createCompanySiteResponse = " + Utility.ConvertModelToString(createCompanySiteRes) + Environment.NewLine;
                                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                    }
                                }
                                else
                                {
                                    FailLogFileContent += "Unable to get Company_" + location.CompanyId + " for Location relation" + Environment.NewLine; ;
                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                }
                            }
                            else
                            {
                                FailLogFileContent += "Unable to map Location Response to tbLocation" + Environment.NewLine;
                                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                            }
                        }
                        else
                        {
                            FailLogFileContent += "Unable to get Location" + Environment.NewLine;
                            FailLogFileContent += "locationResponse = " + Utility.ConvertModelToString(thisLocationRes) + Environment.NewLine;
                            Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                        }
                    }
                });

                sw.WriteLine("\n\nStart of FloorPlan");
                //FloorPlan:
                Dictionary<long, string> floorPlanIdTBId = new Dictionary<long, string>();
                // Non-deleted floor plans of the run's companies. The device phase also searches
                // this list for each device's floor plan.
                List<SiteFloorplanDetails> floorPlans = _retailCamControlPanelContext.SiteFloorplanDetails.Where(w => companyIds.Contains(w.CompanyId) && w.IsDeleted == false).ToList();
                floorPlans.ForEach(floorPlan =>
                {
                    //Check and create if not exists
                    sw.WriteLine("floorPlan: " + floorPlan.Id);
                    // As with locations, floor plans of unresolved companies are skipped without a
                    // log entry.
                    if (companyIdTBId.ContainsKey(floorPlan.CompanyId))
                    {
                        // The asset name is "FloorPlan_" plus the floor plan id, for example
                        // "FloorPlan_3".
                        ResponseVM thisFloorPlanRes = GetAssetOrDeviceByNameAPI(6, "FloorPlan_" + floorPlan.Id);
                        checkCount = 0;
                        while (!thisFloorPlanRes.IsSuccessful && checkCount < 3) //if not successful, retry 3 times
                        {
                            if (!thisFloorPlanRes.IsSuccessful)
                            {
                                CreateAssetPayload thisFloorPlanAssetObj = new CreateAssetPayload
                                {
                                    name = "FloorPlan_" + floorPlan.Id,
                                    type = "FloorPlan"
                                };
                                ResponseVM createFloorPlanRes = CreateAssetOrDeviceAPI(6, Utility.ConvertModelToString(thisFloorPlanAssetObj));
                                thisFloorPlanRes = GetAssetOrDeviceByNameAPI(6, "FloorPlan_" + floorPlan.Id);
                            }
                            checkCount++;
                        }

                        if (thisFloorPlanRes.IsSuccessful)
                        {
                            GetAssetOrDeviceSuccessResponse successfloorPlanRes = JsonConvert.DeserializeObject<GetAssetOrDeviceSuccessResponse>(thisFloorPlanRes.Message);
                            if (successfloorPlanRes != null)
                            {
                                // Keyed by floor plan id; the device phase reads it to link
                                // devices to their floor plan.
                                if (!floorPlanIdTBId.ContainsKey(floorPlan.Id))
                                {
                                    floorPlanIdTBId.Add(floorPlan.Id, successfloorPlanRes.id.id);
                                }

                                //Check and add attributes
                                FloorPlanAttribute floorPlanAttribute = new FloorPlanAttribute
                                {
                                    Id = floorPlan.Id,
                                };
                                // Only the floor plan id is sent as an attribute.
                                ResponseVM addFloorPlanAttributeRes = AddAttributeAPI(6, successfloorPlanRes.id.id, Utility.ConvertModelToString(floorPlanAttribute));
                                if (!addFloorPlanAttributeRes.IsSuccessful)
                                {
                                    FailLogFileContent += "Unable to add attribute to FloorPlan" + Environment.NewLine;
                                    FailLogFileContent += "addFloorPlanAttributeResponse = " + Utility.ConvertModelToString(addFloorPlanAttributeRes) + Environment.NewLine;
                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                }

                                //Add FloorPlan to Company relation
                                if (companyIdTBId.ContainsKey(floorPlan.CompanyId))
                                {
                                    CreateRelationPayload createRelationPayload = new CreateRelationPayload
                                    {
                                        from = new EntityVM
                                        {
                                            id = companyIdTBId[floorPlan.CompanyId],
                                            entityType = GetTBEntityType(1)
                                        },
                                        to = new EntityVM
                                        {
                                            id = successfloorPlanRes.id.id,
                                            entityType = GetTBEntityType(6)
                                        }
                                    };

                                    ResponseVM createFloorPlanRes = CreateRelationAPI(Utility.ConvertModelToString(createRelationPayload));
                                    if (!createFloorPlanRes.IsSuccessful)
                                    {
                                        FailLogFileContent += "Unable to add relation to Company and FloorPlan" + Environment.NewLine;
                                        FailLogFileContent += "createCompanyFloorPlanResponse = " + Utility.ConvertModelToString(createFloorPlanRes) + Environment.NewLine;
                                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                    }
                                }
                                else
                                {
                                    FailLogFileContent += "Unable to get Company_" + floorPlan.CompanyId + " for FloorPlan relation" + Environment.NewLine;
                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                }

                                //Add FloorPlan to Site relation
                                if (floorPlan.BranchId > 0 && siteIdTBId.ContainsKey(floorPlan.BranchId))
                                {
                                    // The site link needs a positive BranchId that was resolved in
                                    // the first phase. A BranchId of 0 or less means no site link
                                    // and no log entry, while a positive but unresolved one is
                                    // logged.
                                    CreateRelationPayload createRelationPayload2 = new CreateRelationPayload
                                    {
                                        from = new EntityVM
                                        {
                                            id = siteIdTBId[floorPlan.BranchId],
                                            entityType = GetTBEntityType(2)
                                        },
                                        to = new EntityVM
                                        {
                                            id = successfloorPlanRes.id.id,
                                            entityType = GetTBEntityType(6)
                                        }
                                    };

                                    ResponseVM createFloorPlanRes = CreateRelationAPI(Utility.ConvertModelToString(createRelationPayload2));
                                    if (!createFloorPlanRes.IsSuccessful)
                                    {
                                        FailLogFileContent += "Unable to add relation to Site and FloorPlan" + Environment.NewLine;
                                        FailLogFileContent += "createSiteFloorPlanResponse = " + Utility.ConvertModelToString(createFloorPlanRes) + Environment.NewLine;
                                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                    }
                                }
                                else if (floorPlan.BranchId > 0)
                                {
                                    FailLogFileContent += "Unable to get Site_" + floorPlan.BranchId + " for FloorPlan relation" + Environment.NewLine;
                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                }
                            }
                            else
                            {
                                FailLogFileContent += "Unable to map FloorPlan Response to tbFloorPlan" + Environment.NewLine;
                                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                            }
                        }
                        else
                        {
                            FailLogFileContent += "Unable to get FloorPlan" + Environment.NewLine;
                            FailLogFileContent += "floorPlanResponse = " + Utility.ConvertModelToString(thisFloorPlanRes) + Environment.NewLine;
                            Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                        }
                    }
                });

                // Runs over every row again, so a serial that appears in several rows is looked
                // up, given attributes and linked once per row.
                sw.WriteLine("\n\nStart of Device");
                //Insert Device, AreaId relation
                CompanySiteAreaDeviceList.ForEach(x =>
                {
                    //Check and create if not exists
                    sw.WriteLine("device: " + x.Serial);
                    // Devices of unresolved companies are skipped without a log entry.
                    if (companyIdTBId.ContainsKey(x.CompanyId))
                    {
                        ResponseVM deviceRes = GetAssetOrDeviceByNameAPI(4, x.Serial);
                        checkCount = 0;
                        while (!deviceRes.IsSuccessful && checkCount < 3) //if not successful, retry 3 times
                        {
                            if (!deviceRes.IsSuccessful)
                            {
                                CreateDevicePayload createDevicePayload = new CreateDevicePayload
                                {
                                    name = x.Serial,
                                };
                                // As in BukImportCreateDevice, the serial serves as both the
                                // device name and its access token.
                                ResponseVM createAssetRes = CreateAssetOrDeviceAPI(4, Utility.ConvertModelToString(createDevicePayload), x.Serial);
                                deviceRes = GetAssetOrDeviceByNameAPI(4, x.Serial);
                            }
                            checkCount++;
                        }

                        if (deviceRes.IsSuccessful)
                        {
                            GetAssetOrDeviceSuccessResponse successDeviceRes = JsonConvert.DeserializeObject<GetAssetOrDeviceSuccessResponse>(deviceRes.Message);
                            if (successDeviceRes != null)
                            {
                                //Check and add attributes
                                string deviceTBId = successDeviceRes.id.id;

                                DeviceAttribute deviceAttribute = new DeviceAttribute
                                {
                                    CameraId = x.CameraId,
                                    CameraName = x.CameraName,
                                    Serial = x.Serial,
                                    CompanySerial = x.CompanySerial,
                                };

                                ResponseVM addDeviceAttributeRes = AddAttributeAPI(4, deviceTBId, Utility.ConvertModelToString(deviceAttribute));
                                if (!addDeviceAttributeRes.IsSuccessful)
                                {
                                    FailLogFileContent += "Unable to add attribute to Device" + Environment.NewLine;
                                    FailLogFileContent += "AddDeviceAttributeResponse = " + Utility.ConvertModelToString(addDeviceAttributeRes) + Environment.NewLine;
                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                }

                                //Add Area to Device relation
                                if (areaIdTBId.ContainsKey(x.AreaNames))
                                {
                                    // The area-to-device relation needs the row's area name to
                                    // have been resolved in the first phase. Otherwise a failure
                                    // is logged, and the floor plan step below still runs.
                                    CreateRelationPayload createRelationPayload = new CreateRelationPayload();
                                    createRelationPayload.from = new EntityVM
                                    {
                                        id = areaIdTBId[x.AreaNames],
                                        entityType = GetTBEntityType(3)
                                    };
                                    createRelationPayload.to = new EntityVM()
                                    {
                                        id = deviceTBId,
                                        entityType = GetTBEntityType(4)
                                    };

                                    bool thisIsExist = Utility.ConvertToBoolean(x.IsAreaExist.ToString());
                                    if (thisIsExist)
                                    {
                                        // ROI details are attached only for areas flagged as
                                        // existing. ConstructROIInfo returns null when the area
                                        // and camera have no ROI rows, so additionalInfo is then
                                        // null.
                                        createRelationPayload.additionalInfo = ConstructROIInfo(RoiDataList, Utility.ConvertToInt64(x.AreaId.ToString()), x.CameraId);
                                    }
                                    ResponseVM createAreaDeviceRes = CreateRelationAPI(Utility.ConvertModelToString(createRelationPayload));
                                    if (!createAreaDeviceRes.IsSuccessful)
                                    {
                                        FailLogFileContent += "Unable to add relation to Area to Device" + Environment.NewLine;
                                        FailLogFileContent += "CreateAreaDeviceResponse = " + Utility.ConvertModelToString(createAreaDeviceRes) + Environment.NewLine;
                                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                    }
                                    else
                                    {
                                        //add device to TBImportedData.txt
                                        TBImportedDataList.Add(x);
                                        // Only rows whose area-to-device relation succeeded are
                                        // added. The whole list, including rows loaded from
                                        // earlier runs, is written back each time.
                                        Utility.WriteToFile("TBImportedData", Utility.ConvertModelToString(TBImportedDataList), "txt", Utility.GeneratedFilePath());
                                    }                                   
                                }
                                else
                                {
                                    FailLogFileContent += "Unable to get Area for Device relation" + Environment.NewLine;
                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                }

                                // When the serial has no placement, FirstOrDefault yields null for
                                // the device id and 0 for the floor plan id, and the floor plan
                                // search below then uses 0.
                                string thisDeviceId = devicePlots.Where(w => w.DeviceSerial.Equals(x.Serial)).Select(s => s.DeviceId).FirstOrDefault();
                                long thisFloorPlanId = devicePlots.Where(w => w.DeviceSerial.Equals(x.Serial)).Select(s => s.FloorplanId).FirstOrDefault();
                                SiteFloorplanDetails thisFloorPlan = floorPlans.Where(w => w.Id == thisFloorPlanId).FirstOrDefault();

                                // A floor plan link needs a placement row for the serial and a
                                // floor plan resolved in the floor plan phase. A floor plan that
                                // was found but not resolved is logged; when none is found,
                                // nothing is logged.
                                if (!thisFloorPlan.IsNullOrEmpty() && floorPlanIdTBId.ContainsKey(thisFloorPlan.Id))
                                {
                                    CreateRelationPayload createRelationPayload = new CreateRelationPayload
                                    {
                                        from = new EntityVM
                                        {
                                            id = floorPlanIdTBId[thisFloorPlan.Id],
                                            entityType = GetTBEntityType(6)
                                        },
                                        to = new EntityVM()
                                        {
                                            id = deviceTBId,
                                            entityType = GetTBEntityType(4)
                                        }
                                    };

                                    // FloorplanData is JSON with a "spots" array and a "general"
                                    // object holding width and height. The relation is attempted
                                    // only when spots has at least one entry.
                                    if (!thisFloorPlan.FloorplanData.IsNullOrEmpty() && !JsonConvert.DeserializeObject<JToken>(thisFloorPlan.FloorplanData)["spots"].IsNullOrEmpty() && JsonConvert.DeserializeObject<JToken>(thisFloorPlan.FloorplanData)["spots"].Count() > 0)
                                    {
                                        // If "general" or its width or height is absent, reading
                                        // them throws. The device phase has no per-row try, so
                                        // that ends the run in the outer catch.
                                        double floorPlanWidth = JsonConvert.DeserializeObject<JToken>(thisFloorPlan.FloorplanData)["general"]["width"].ToObject<double>();
                                        double floorPlanHeight = JsonConvert.DeserializeObject<JToken>(thisFloorPlan.FloorplanData)["general"]["height"].ToObject<double>();
                                        JToken deviceData = JsonConvert.DeserializeObject<JToken>(thisFloorPlan.FloorplanData)["spots"];
                                        // Spots are scanned for the one whose "id" equals the
                                        // device id from the placement. Only the first match is
                                        // used, and no match means no relation and no log entry.
                                        for (int i = 0; i < deviceData.Count(); i++)
                                        {
                                            if (!deviceData[i]["id"].IsNullOrEmpty() && deviceData[i]["id"].ToString().Equals(thisDeviceId))
                                            {
                                                // Spot x and y are percentages of the plan's size
                                                // and are turned into whole-number coordinates by
                                                // Convert.ToInt64. Example: width 800 and spot x 25
                                                // give 800 * 25 / 100 = 200; height 600 and spot y
                                                // 50 give 300.
                                                createRelationPayload.additionalInfo = new
                                                {
                                                    x = Convert.ToInt64(floorPlanWidth * deviceData[i]["x"].ToObject<double>() / 100),
                                                    y = Convert.ToInt64(floorPlanHeight * deviceData[i]["y"].ToObject<double>() / 100)
                                                };

                                                ResponseVM createFloorPlanDeviceRes = CreateRelationAPI(Utility.ConvertModelToString(createRelationPayload));
                                                if (!createFloorPlanDeviceRes.IsSuccessful)
                                                {
                                                    FailLogFileContent += "Unable to add relation to FloorPlan to Device" + Environment.NewLine;
                                                    FailLogFileContent += "CreateFloorPlanDeviceResponse = " + Utility.ConvertModelToString(createFloorPlanDeviceRes) + Environment.NewLine;
                                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                                }

                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Logged when FloorplanData is empty or has no spots, so
                                        // the device cannot be placed on its floor plan.
                                        FailLogFileContent += "Unable to get Device x, y coordinations" + Environment.NewLine;
                                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                    }
                                }
                                else if (!thisFloorPlan.IsNullOrEmpty())
                                {
                                    FailLogFileContent += "Unable to get FloorPlan for Device " + x.Serial + Environment.NewLine;
                                    Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                                }
                            }
                            else
                            {
                                FailLogFileContent += "Unable to map Device Response to TBDevice" + Environment.NewLine;
                                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                            }
                        }
                        else
                        {
                            FailLogFileContent += "Unable to get Device" + Environment.NewLine;
                            FailLogFileContent += "DeviceResponse = " + Utility.ConvertModelToString(deviceRes) + Environment.NewLine;
                            Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                        }
                    }
                });

                //Add areaGrouping
                foreach (Ffareas thisArea in allFfareas)
                {
                    // Parent areas of groupings get names built from their ids, so area 34 of
                    // branch 12 becomes "Site_12_Area_34"; the relation phase below parses this
                    // form.
                    string tbAreaId = "Site_" + thisArea.BranchId + "_Area_" + thisArea.Id;
                    ResponseVM areaRes = GetAssetOrDeviceByNameAPI(3, tbAreaId);
                    checkCount = 0;
                    while (!areaRes.IsSuccessful && checkCount < 3) //if not successful, retry 3 times
                    {
                        if (!areaRes.IsSuccessful)
                        {
                            CreateAssetPayload areaAssetObj = new CreateAssetPayload
                            {
                                name = tbAreaId,
                                type = "Area"
                            };

                            ResponseVM createAreaRes = CreateAssetOrDeviceAPI(3, Utility.ConvertModelToString(areaAssetObj));
                            areaRes = GetAssetOrDeviceByNameAPI(3, tbAreaId);
                        }
                        checkCount++;
                    }

                    if (areaRes.IsSuccessful)
                    {
                        GetAssetOrDeviceSuccessResponse successAreaRes = JsonConvert.DeserializeObject<GetAssetOrDeviceSuccessResponse>(areaRes.Message);
                        if (successAreaRes != null)
                        {
                            // The name goes into the same area map as the first phase's names, so
                            // the relation phase sees both kinds of key.
                            if (!areaIdTBId.ContainsKey(tbAreaId))
                            {
                                areaIdTBId.Add(tbAreaId, successAreaRes.id.id);
                            }
                            string areaTBId = successAreaRes.id.id;

                            // Unlike the first phase, these attributes always use the database
                            // values and also send AreaGroupTypeId.
                            AreaAttribute areaAttribute = new AreaAttribute
                            {
                                Id = thisArea.Id.ToString(),
                                AreaId = thisArea.Id,
                                AreaName = thisArea.Name,
                                AreaGroupTypeId = thisArea.AreaGroupTypeId
                            };
                            ResponseVM addAreaAttributeRes = AddAttributeAPI(3, areaTBId, Utility.ConvertModelToString(areaAttribute));
                            if (!addAreaAttributeRes.IsSuccessful)
                            {
                                FailLogFileContent += "Unable to add attribute to Area" + Environment.NewLine;
                                FailLogFileContent += "AddAreaAttributeResponse = " + Utility.ConvertModelToString(addAreaAttributeRes) + Environment.NewLine;
                                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                            }

                            // Without a resolved site, the site-to-area relation is skipped
                            // without a log entry, but the area keeps its map entry and can still
                            // be linked as a parent below.
                            if (!siteIdTBId.ContainsKey(thisArea.BranchId)) continue;

                            //Add Area and Site relation
                            CreateRelationPayload relationPayload = new CreateRelationPayload
                            {
                                from = new EntityVM
                                {
                                    id = siteIdTBId[thisArea.BranchId],
                                    entityType = GetTBEntityType(2)
                                },
                                to = new EntityVM
                                {
                                    id = areaTBId,
                                    entityType = GetTBEntityType(3)
                                }
                            };

                            ResponseVM createSiteAreaRes = CreateRelationAPI(Utility.ConvertModelToString(relationPayload));
                            if (!createSiteAreaRes.IsSuccessful)
                            {
                                FailLogFileContent += "Unable to add relation to Site and Area" + Environment.NewLine;
                                FailLogFileContent += "CreateSiteAreaResponse = " + Utility.ConvertModelToString(createSiteAreaRes) + Environment.NewLine;
                                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                            }
                        }
                        else
                        {
                            FailLogFileContent += "Unable to map Area Response to TBArea" + Environment.NewLine;
                            Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                        }
                    }
                    else
                    {
                        FailLogFileContent += "Unable to get Area" + Environment.NewLine;
                        FailLogFileContent += "AreaResponse = " + Utility.ConvertModelToString(areaRes) + Environment.NewLine;
                        Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                    }
                }

                //area grouping
                List<string> areaIdTBIdKeys = areaIdTBId.Keys.ToList();
                foreach (string tbAreaId in areaIdTBIdKeys)
                {
                    // Every key is read in the Site_{branch}_Area_{area} form: for
                    // "Site_12_Area_34", Split('_')[3] is "34", which is matched against
                    // ChildAreaId. Keys from the first phase are area names, so this relies on
                    // those names following the same form. A key with fewer than four parts, or
                    // with a non-numeric fourth part, throws and ends the run in the outer catch.
                    if (!allAreaGroups.Any(a => a.ChildAreaId == Int64.Parse((tbAreaId.Split('_')[3])))) continue;
                    List<AreaGroupingConfigurations> childCurrentGroup = allAreaGroups.Where(w => w.ChildAreaId == Int64.Parse((tbAreaId.Split('_')[3]))).ToList();

                    foreach (AreaGroupingConfigurations thisGroup in childCurrentGroup)
                    {
                        // The parent's key is rebuilt from its branch and id in the same way as in
                        // the grouping phase. A parent that is not in allFfareas, or whose asset
                        // was never resolved, is skipped.
                        string parentTBAreaId = allFfareas.Where(w => w.Id == thisGroup.ParentAreaId).Select(s => "Site_" + s.BranchId + "_Area_" + s.Id).FirstOrDefault();

                        if (parentTBAreaId == null || !areaIdTBId.ContainsKey(parentTBAreaId)) continue;

                        CreateRelationPayload relationPayload = new CreateRelationPayload
                        {
                            from = new EntityVM
                            {
                                id = areaIdTBId[parentTBAreaId],
                                entityType = GetTBEntityType(3)
                            },
                            to = new EntityVM
                            {
                                id = areaIdTBId[tbAreaId],
                                entityType = GetTBEntityType(3)
                            }
                        };

                        // Links the parent area to the child area, both as assets. A failure is
                        // logged and the loop continues with the next group.
                        ResponseVM createAreaGroupingRes = CreateRelationAPI(Utility.ConvertModelToString(relationPayload));
                        if (!createAreaGroupingRes.IsSuccessful)
                        {
                            FailLogFileContent += "Unable to add area grouping relation" + Environment.NewLine;
                            FailLogFileContent += "CreateAreaGroupingResponse = " + Utility.ConvertModelToString(createAreaGroupingRes) + Environment.NewLine;
                            Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
                        }
                    }
                }

                sw.WriteLine("End of API");
                // The progress stream is closed only on this path; success is marked after it,
                // once every phase has run to its end.
                sw.Close();

                response.IsSuccessful = true;
            }
            catch (Exception ex)
            {
                // An exception that reaches here, for example from a map lookup or key parsing
                // outside a row's try, stops the remaining phases. The serialised exception is
                // returned and also appended to the fail text.
                response.ErrorMessage = Utility.ConvertModelToString(ex);
                FailLogFileContent += "Exception = " + Utility.ConvertModelToString(ex) + Environment.NewLine;
                Utility.WriteToFile(FailLogFileName, FailLogFileContent, "txt", Utility.GeneratedFilePath());
            }
            return response;
        }

        /// <summary>
        /// For each name, looks the entity up and, when found, deletes its relations by server id.
        /// Lookup failures, bodies that do not deserialise and delete results are all ignored, so
        /// the method reports nothing.
        /// </summary>
        private void typeDeleteRelations(List<string> typeNames, int type)
        {
            typeNames.ForEach(name =>
            {
                ResponseVM resp = GetAssetOrDeviceByNameAPI(type, name);
                if (resp.IsSuccessful)
                {
                    if (JsonConvert.DeserializeObject<GetAssetOrDeviceSuccessResponse>(resp.Message) != null)
                    {
                        // The body is deserialised a second time here to read id.id.
                        DeleteRelationAPI(JsonConvert.DeserializeObject<GetAssetOrDeviceSuccessResponse>(resp.Message).id.id, type);
                    }
                }
            });
        }

        /// <summary>
        /// Removes the server relations of one entity level for one company, or for all companies
        /// when companyId is 0. type picks the name column: 1 company names, 2 branch names, 3 area
        /// names, 4 serials, with each distinct name handled once. Any other type does nothing and
        /// still reports success.
        /// </summary>
        public ResponseVM BulkDeleteTBRelations(long companyId, int type)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                List<CompanySiteAreaDeviceView> CompanySiteAreaDeviceList;
                if (companyId == 0)
                {
                    CompanySiteAreaDeviceList = _retailCamControlPanelContext.CompanySiteAreaDeviceView.OrderByDescending(o => o.CompanyId).ToList();
                }
                else
                {
                    CompanySiteAreaDeviceList = _retailCamControlPanelContext.CompanySiteAreaDeviceView.Where(w => w.CompanyId == companyId).OrderByDescending(o => o.CompanyId).ToList();
                }

                switch (type)
                {
                    case 1:
                        typeDeleteRelations(CompanySiteAreaDeviceList.Select(s => s.CompanyNames).Distinct().ToList(), 1);
                        break;
                    case 2:
                        typeDeleteRelations(CompanySiteAreaDeviceList.Select(s => s.BranchNames).Distinct().ToList(), 2);
                        break;
                    case 3:
                        typeDeleteRelations(CompanySiteAreaDeviceList.Select(s => s.AreaNames).Distinct().ToList(), 3);
                        break;
                    case 4:
                        typeDeleteRelations(CompanySiteAreaDeviceList.Select(s => s.Serial).Distinct().ToList(), 4);
                        break;
                    default: break;
                }
                // Success means only that no exception escaped; the individual deletes are not
                // checked.
                response.IsSuccessful = true;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this one returns the bare exception message in
                // ErrorMessage and the details from ProcessExceptionDetails in Message.
                response.IsSuccessful = false;
                response.ErrorMessage = ex.Message;
                response.Message = Utility.ProcessExceptionDetails(ex);
            }
            return response;
        }
        public AreaDeviceAdditionalInfo ConstructROIInfo(List<Roiview> RoiDataList, long AreaId, long CameraId)
        {
            AreaDeviceAdditionalInfo areaDeviceAdditionalInfo = null;
            try
            {
                // Reassigning the parameter only replaces the local reference with a filtered
                // copy. The caller's full list is unchanged and is filtered afresh for the next
                // device.
                RoiDataList = RoiDataList.Where(w => w.AreaId == AreaId && w.CameraId == CameraId).ToList();

                // With no matching rows the result stays null, so the relation carries no ROI
                // data.
                if (RoiDataList.Count() > 0)
                {
                    areaDeviceAdditionalInfo = new AreaDeviceAdditionalInfo();
                    areaDeviceAdditionalInfo.roi = new roi();
                    RoiDataList.ForEach(x =>
                    {
                        switch (x.RoiId)
                        {
                            case 1:
                                // Each roi_N object is created on the first row for that region.
                                // Later rows for the same region fill the other line, and a
                                // repeated line number overwrites the earlier value.
                                if (areaDeviceAdditionalInfo.roi.roi_1 == null)
                                    areaDeviceAdditionalInfo.roi.roi_1 = new roi_line();

                                if (x.LineNumber == 1)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_1.line_1 = x.IsInLine ? "in" : "out";
                                }
                                if (x.LineNumber == 2)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_1.line_2 = x.IsInLine ? "in" : "out";
                                }
                                break;
                            case 2:
                                if (areaDeviceAdditionalInfo.roi.roi_2 == null)
                                    areaDeviceAdditionalInfo.roi.roi_2 = new roi_line();

                                if (x.LineNumber == 1)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_2.line_1 = x.IsInLine ? "in" : "out";
                                }
                                if (x.LineNumber == 2)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_2.line_2 = x.IsInLine ? "in" : "out";
                                }
                                break;
                            case 3:
                                if (areaDeviceAdditionalInfo.roi.roi_3 == null)
                                    areaDeviceAdditionalInfo.roi.roi_3 = new roi_line();

                                if (x.LineNumber == 1)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_3.line_1 = x.IsInLine ? "in" : "out";
                                }
                                if (x.LineNumber == 2)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_3.line_2 = x.IsInLine ? "in" : "out";
                                }
                                break;
                            case 4:
                                if (areaDeviceAdditionalInfo.roi.roi_4 == null)
                                    areaDeviceAdditionalInfo.roi.roi_4 = new roi_line();

                                if (x.LineNumber == 1)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_4.line_1 = x.IsInLine ? "in" : "out";
                                }
                                if (x.LineNumber == 2)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_4.line_2 = x.IsInLine ? "in" : "out";
                                }
                                break;
                            case 5:
                                if (areaDeviceAdditionalInfo.roi.roi_5 == null)
                                    areaDeviceAdditionalInfo.roi.roi_5 = new roi_line();

                                if (x.LineNumber == 1)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_5.line_1 = x.IsInLine ? "in" : "out";
                                }
                                if (x.LineNumber == 2)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_5.line_2 = x.IsInLine ? "in" : "out";
                                }
                                break;
                            case 6:
                                if (areaDeviceAdditionalInfo.roi.roi_6 == null)
                                    areaDeviceAdditionalInfo.roi.roi_6 = new roi_line();

                                if (x.LineNumber == 1)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_6.line_1 = x.IsInLine ? "in" : "out";
                                }
                                if (x.LineNumber == 2)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_6.line_2 = x.IsInLine ? "in" : "out";
                                }
                                break;
                            case 7:
                                if (areaDeviceAdditionalInfo.roi.roi_7 == null)
                                    areaDeviceAdditionalInfo.roi.roi_7 = new roi_line();

                                if (x.LineNumber == 1)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_7.line_1 = x.IsInLine ? "in" : "out";
                                }
                                if (x.LineNumber == 2)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_7.line_2 = x.IsInLine ? "in" : "out";
                                }
                                break;
                            case 8:
                                if (areaDeviceAdditionalInfo.roi.roi_8 == null)
                                    areaDeviceAdditionalInfo.roi.roi_8 = new roi_line();

                                if (x.LineNumber == 1)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_8.line_1 = x.IsInLine ? "in" : "out";
                                }
                                if (x.LineNumber == 2)
                                {
                                    areaDeviceAdditionalInfo.roi.roi_8.line_2 = x.IsInLine ? "in" : "out";
                                }
                                break;
                        }
                    });
                }
            }
            catch (Exception)
            {
            }
            // Any exception inside is swallowed, so the caller receives either null or whatever
            // had been filled in before the failure.
            return areaDeviceAdditionalInfo;
        }
    }
}
