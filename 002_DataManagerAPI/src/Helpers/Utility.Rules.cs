using System.IO;
using DataManagerAPI.ViewModels;
using RestSharp;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// The helpers the rules of the rule engine call: their template files, Airflow's DAG folder and DAG calls.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// The folder of the rule templates (DAG and rule chain templates), from the RuleTemplatePath setting of Config.json
        /// (relative to its folder), with a trailing separator.
        /// </summary>
        public static string RuleTemplatePath()
        {
            return FolderOfSetting("RuleTemplatePath");
        }

        /// <summary>
        /// Airflow's DAG folder, from the AirflowDagsFolder setting of Config.json (relative to its folder), with a
        /// trailing separator: Airflow reads the DAG files put there.
        /// </summary>
        public static string AirflowDagsFolder()
        {
            return FolderOfSetting("AirflowDagsFolder");
        }

        private static string FolderOfSetting(string key)
        {
            string dir = Path.GetFullPath(Path.Combine(RetailCamModulesConfigDirPath(), GetThisServerDataManagerHostAddress(key, Root())));
            return dir.EndsWith(Path.DirectorySeparatorChar) ? dir : dir + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Changes the DAG's fields named in the update mask (e.g. is_paused); Message holds Airflow's JSON answer.
        /// </summary>
        public static ResponseVM UpdateAirflowDag(string dagId, string updateMask, string payloadJson)
        {
            return CallAirflow(Method.PATCH, $"api/v1/dags/{dagId}?update_mask={updateMask}", payloadJson);
        }

        /// <summary>
        /// Deletes the DAG and its runs from Airflow's database.
        /// </summary>
        public static ResponseVM RemoveAirflowDag(string dagId)
        {
            return CallAirflow(Method.DELETE, $"api/v1/dags/{dagId}", null);
        }
    }
}
