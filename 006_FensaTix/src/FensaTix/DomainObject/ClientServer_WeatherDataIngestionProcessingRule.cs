/*
 * Registers a weather data ingestion processing rule as an Airflow DAG. Its params type has no
 * members, so construction only checks that Params deserializes. Create, update and delete address
 * the DAG by an id built from the rule id alone, and creation fills the template with just that id
 * and a fixed description.
 */
using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Service;
using FensaTix.Utility;

namespace FensaTix.DomainObject
{
    public class ClientServer_WeatherDataIngestionProcessingRule : ClientServer_Rule
    {
        #region Constructor
        protected string WeatherDataIngestionProcessingRuleTemplate { get; set; } = "weather_data_ingestion_processing_rule_template";

        private readonly ClientServer_WeatherDataIngestionProcessingRuleParams _paramObject;

        public ClientServer_WeatherDataIngestionProcessingRule(Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                _paramObject = Params.Deserialize<ClientServer_WeatherDataIngestionProcessingRuleParams>();
            }
            catch
            {
                // Any deserialization error, whatever its cause, surfaces with this fixed message
                // only.
                throw new Exception("Failed to deserialize params");
            }
        }
        #endregion
        #region Common functions
        /// <summary>
        /// For example, rule Id 9 gives "weather_data_ingestion_processing__rule_9". Unlike the
        /// visitor rule, the id has no company segment.
        /// </summary>
        protected string ConstructDagId()
        {
            return string.Format("{0}__rule_{1}", "weather_data_ingestion_processing", Id);
        }

        private class ClientServer_WeatherDataIngestionProcessingRuleParams
        {
        }
        #endregion
        #region Overrided functions

        public override void OnRuleCreated()
        {
            // call to airflow service to create new rule
            ClientServer_AirflowService.CreateRule(WeatherDataIngestionProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
        }
        
        public override void OnRuleUpdated()
        {
            // Sends only the IsActive flag for this DAG.
            ClientServer_AirflowService.SetActiveRule(ConstructDagId(), IsActive);
        }

        public override void OnRuleDeleted()
        {
            ClientServer_AirflowService.DeleteRule(ConstructDagId());
        }

        protected Dictionary<string, string> GetValuesToReplaceForPlacement()
        {
            return new Dictionary<string, string>
            {
                { "DagId", ConstructDagId() },
                { "DagDescription", "Weather Data Ingestion Processing Rule" },
            };
        }
        #endregion
    }
}
