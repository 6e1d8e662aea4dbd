/*
 * Provisions a sales tracker app for one company by turning two YAML templates held in a GitLab
 * repository into company-specific files. The constructor reads the app's JSON params.
 * OnAppCreated then reads the GitLab settings from the SystemSettings table, downloads the app and
 * MariaDB templates, picks a MariaDB port and builds the connection string. It fills each template
 * from one of the two placeholder dictionaries and creates both filled files in the repository.
 * Both dictionaries read MariaDbport and MariaDBConnection, so those must be assigned before
 * either dictionary is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using DomainObject.ViewModel;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.Utility;
using FensaTix.v3.Domain.Services;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace FensaTix.DomainObject
{
    public class App_SalesTracker: App
    {
        /// <summary>
        /// Target type for Params; its URL properties supply the service URLs substituted into the
        /// app template.
        /// </summary>
        private class App_SalesTrackerParams{
            public string ServerGuid {get;set;}
            public string DataManUrl {get;set;}
            public string MariaDBConnection {get;set;}
            public string LoggingModuleUrl {get;set;}
            public string MessageModuleUrl {get;set;}
            public string CentralServerControlUrl {get;set;}
            public string ImportModuleUrl {get;set;}
            public string TagModuleUrl {get;set;}
            public string CubeJSUrl {get;set;}
            public string ShortName {get;set;}
            public string STAUrl {get;set;}
        }
        private readonly App_SalesTrackerParams _paramObject;
        private readonly AppDeploymentManager appDeploymentManager = new AppDeploymentManager();

        /// <summary>
        /// Any exception from deserializing Params is replaced by one with a fixed message and no
        /// inner exception, so malformed params stop construction of the app.
        /// </summary>
        public App_SalesTracker(AppVM appInstances):base(appInstances){
            try{
                _paramObject = Params.Deserialize<App_SalesTrackerParams>();
            }catch(Exception){
                throw new Exception("Failed to deserialize params");
            }
        }

        public override void OnAppCreated(){
            var db = new RetailCamControlPanelContext();

            // Each setting is read with FirstOrDefault, so a missing row yields the type's default
            // value here rather than an exception.
            var gitLabUrl = db.SystemSettings.Where(w => w.SettingName =="GitLabApiBaseUrl").Select(y => y.SettingValue).FirstOrDefault();
            var tempCspGitlabProjectId = db.SystemSettings.Where(w => w.SettingName =="CspGitlabProjectId").Select(y => y.SettingValue).FirstOrDefault();
            var tempCspGitlabProjectToken = db.SystemSettings.Where(w => w.SettingName =="CspGitlabProjectToken").Select(y => y.SettingValue).FirstOrDefault();
            // The template path is sent as a single URL segment, which is why its slash is encoded
            // as %2F as GitLab's v4 repository files API expects, and ref selects the master
            // branch.
            string readSalesTrackerYamlUrl = gitLabUrl + "/api/v4/projects/" +tempCspGitlabProjectId.ToString()  +"/repository/files/template%2Fcsp-salestrackerapp-template.yaml?&ref=master";
            string readSalesTrackerMariaDbUrl = gitLabUrl + "/api/v4/projects/" +tempCspGitlabProjectId.ToString() +"/repository/files/template%2Fcsp-mariadb-template.yaml?&ref=master";
            string gitLabUpdateYamlUrl = gitLabUrl + "/api/v4/projects/" +tempCspGitlabProjectId.ToString() + "/repository/commits?&ref=master";
            string gitLabCreateUrl = gitLabUrl + "/api/v4/projects/" +tempCspGitlabProjectId.ToString() + "/repository/files";
            // Output names combine the server guid and the company id; for example guid abc and
            // company 42 give csp-salestrackerapp_abc_42.yaml and csp-mariadb_abc_42.yaml.
            string appEngineerYamlFileNameToCreate = "csp-salestrackerapp_" +_paramObject.ServerGuid + "_" + CompanyId + ".yaml";
            string mariaDbEngineerYamlFileNameToCreate = "csp-mariadb_" +_paramObject.ServerGuid + "_" + CompanyId + ".yaml";

            string readSalesTrackerYamlFileFromGitLab = GetGitLabFile(readSalesTrackerYamlUrl, tempCspGitlabProjectToken);
            string readSalesTrackerMariaDbFileFromGitLab = GetGitLabFile(readSalesTrackerMariaDbUrl, tempCspGitlabProjectToken);
            // Port and connection string are stored on the instance before the dictionaries below
            // are built, because both dictionaries read them. The host is the company id followed
            // by -db, matching To_Replace_MariaDB_Url, and treattinyasboolean makes the MySQL
            // connector read TINYINT(1) columns as booleans.
            MariaDbport = appDeploymentManager.GeneratePortMariaDb().ToString();
            YamlfileLocation = CompanyId+ "/" + appEngineerYamlFileNameToCreate;
            MariaDBConnection ="server=" +CompanyId.ToString()+ "-db.cs.fensatix.example;port="+MariaDbport+";database=sales_tracker_app;user=root;password=DB_PASSWORD_PLACEHOLDER;treattinyasboolean=true";

            // Both templates are filled by key/value substitution from their dictionaries, with
            // '<' and '>' passed as the delimiters.
            string updateAppEngineerYamlFileContent = TORTELIOUtility.ReplaceStringWithValue(readSalesTrackerYamlFileFromGitLab,StringValuesToReplaceForAppYaml(),"<",">");
            string updateMariaDbEngineerYamlFileContent = TORTELIOUtility.ReplaceStringWithValue(readSalesTrackerMariaDbFileFromGitLab,StringValuesToReplaceForAppMariaDB(),"<",">");
      
            // Both filled files are posted to the repository files endpoint, with the company id
            // passed as a separate argument alongside each file name.
            var updateGitLabNewFile = CreateGitLabFile(gitLabCreateUrl, tempCspGitlabProjectToken,CompanyId.ToString(),appEngineerYamlFileNameToCreate,updateAppEngineerYamlFileContent);
            var updateMariaDbGitLabNewFile = CreateGitLabFile(gitLabCreateUrl, tempCspGitlabProjectToken,CompanyId.ToString(),mariaDbEngineerYamlFileNameToCreate,updateMariaDbEngineerYamlFileContent);
        
        }

        /// <summary>
        /// Values for the app template are the company id, a fixed app name, the service URLs from
        /// params and the generated connection string. Keys must stay distinct, because the
        /// collection initializer throws ArgumentException on a duplicate key.
        /// </summary>
        protected Dictionary<string, string> StringValuesToReplaceForAppYaml(){
            { 
                return new Dictionary<string, string>{
                    {"To_Replace",CompanyId.ToString()},    
                    {"To_Replace_App_Name","salestracker"},                
                    {"To_Replace_DataMan_Url",_paramObject.DataManUrl},
                    {"To_Replace_MariaDB_Connection",MariaDBConnection},
                    {"To_Replace_LoggingModule_Url",_paramObject.LoggingModuleUrl},
                    {"To_Replace_MessageModule_Url",_paramObject.MessageModuleUrl},
                    {"To_Replace_CSC_Url",_paramObject.CentralServerControlUrl},
                    {"To_Replace_ImportModule_Url",_paramObject.ImportModuleUrl},
                    {"To_Replace_TagModule_Url",_paramObject.TagModuleUrl},
                    {"To_Replace_CubeJS_Url",_paramObject.CubeJSUrl},
                    {"To_Replace_with_name_less_than_15_char", "salestracker"},
                    {"To_Replace_STA_Url",STA_Url}
                }; 
            }   
        }

        /// <summary>
        /// Values for the MariaDB template, whose port and host must agree with the
        /// MariaDBConnection built in OnAppCreated; for example company 42 gives 42-db here and a
        /// connection host that starts with 42-db.
        /// </summary>
        protected Dictionary<string, string> StringValuesToReplaceForAppMariaDB(){
            { 
                return new Dictionary<string, string>{
                    {"To_Replace",CompanyId.ToString()},    
                    {"To_Replace_MariaDB_Password","DB_PASSWORD_PLACEHOLDER"},                
                    {"To_Replace_MariaDB_Port",MariaDbport},
                    {"To_Replace_MariaDB_Url",CompanyId + "-db"}
                }; 
            }   
        }
    }
}
