using System;
using System.Collections.Generic;
using System.IO;
using DataManagerAPI.ViewModels;
using FensaTix.Utility;
using Newtonsoft.Json;
using HelperUtility = DataManagerAPI.Helpers.Utility;

namespace FensaTix.Service
{
    /// <summary>
    /// The Airflow DAGs of the rules: a DAG file made from the rule's template and put in Airflow's DAG folder, then
    /// paused, unpaused and deleted through Airflow's REST API. The templates hold &lt;Name&gt; placeholders.
    /// </summary>
    public static class ClientServer_AirflowService
    {
        /// <summary>
        /// Writes the DAG file {dagId}.py into Airflow's DAG folder from the template with its placeholders filled.
        /// </summary>
        public static void CreateRule(string template, string dagId, Dictionary<string, string> valuesToReplace)
        {
            string templateText = File.ReadAllText(HelperUtility.RuleTemplatePath() + template);
            string dagFolder = HelperUtility.AirflowDagsFolder();
            Directory.CreateDirectory(dagFolder);
            File.WriteAllText(dagFolder + dagId + ".py", TORTELIOUtility.ReplaceStringWithValue(templateText, valuesToReplace, "<", ">"));
        }

        /// <summary>
        /// Unpauses the DAG of an active rule and pauses that of an inactive one.
        /// </summary>
        public static void SetActiveRule(string dagId, bool isActive)
        {
            ResponseVM response = HelperUtility.UpdateAirflowDag(dagId, "is_paused", JsonConvert.SerializeObject(new { is_paused = !isActive }));
            if (!response.IsSuccessful)
            {
                throw new Exception($"Airflow could not {(isActive ? "unpause" : "pause")} DAG {dagId}: {response.ErrorMessage} {response.Message}");
            }
        }

        /// <summary>
        /// Removes the DAG file from Airflow's DAG folder, then the DAG and its runs from Airflow.
        /// </summary>
        public static void DeleteRule(string dagId)
        {
            File.Delete(HelperUtility.AirflowDagsFolder() + dagId + ".py");
            ResponseVM response = HelperUtility.RemoveAirflowDag(dagId);
            if (!response.IsSuccessful)
            {
                throw new Exception($"Airflow could not delete DAG {dagId}: {response.ErrorMessage} {response.Message}");
            }
        }
    }
}
