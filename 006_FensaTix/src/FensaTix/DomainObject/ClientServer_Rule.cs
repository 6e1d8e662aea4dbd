using DataManagerAPI.Databases.RetailCamControlPanel;
using Newtonsoft.Json;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// A rule of the rule engine (a Rules row). Each kind sets up its workflow (an Airflow DAG or a ThingsBoard rule chain)
    /// when the rule is created, and may switch it on or off when the rule is updated and remove it when the rule is deleted.
    /// </summary>
    public abstract class ClientServer_Rule
    {
        public long Id { get; }
        public long CompanyId { get; }
        public bool IsActive { get; }

        /// <summary>
        /// The rule's parameters as JSON text: the stored ones, or the kind's defaults when none are stored.
        /// </summary>
        public string Params { get; }

        protected ClientServer_Rule(Rules ruleEntity)
        {
            Id = ruleEntity.Id;
            CompanyId = ruleEntity.CompanyId;
            IsActive = ruleEntity.IsActive;
            Params = string.IsNullOrWhiteSpace(ruleEntity.Params) ? JsonConvert.SerializeObject(ConstructDefaultParams()) : ruleEntity.Params;
        }

        /// <summary>
        /// The parameters of a rule that has none stored; no parameters unless the kind says otherwise.
        /// </summary>
        protected virtual object ConstructDefaultParams()
        {
            return new object();
        }

        public abstract void OnRuleCreated();

        public virtual void OnRuleUpdated()
        {
        }

        public virtual void OnRuleDeleted()
        {
        }
    }
}
