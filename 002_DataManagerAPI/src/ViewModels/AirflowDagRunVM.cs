namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The body of an Airflow DAG run: its run id, its logical date and the DAG's configuration.
    /// </summary>
    public class ConfigurationVM<TRunId, TLogicalDate, TConf>
    {
        public ConfigurationVM(TRunId dagRunId, TLogicalDate logicalDate, TConf conf)
        {
            dag_run_id = dagRunId;
            logical_date = logicalDate;
            this.conf = conf;
        }

        public TRunId dag_run_id { get; set; }
        public TLogicalDate logical_date { get; set; }
        public TConf conf { get; set; }
    }

    /// <summary>
    /// The configuration of a washroom notification run: the area, who gets it and the e-mail template.
    /// </summary>
    public class AreaNotificationRequestVM
    {
        public AreaNotificationRequestVM(string areaId, string recipientId, string recipientGroupId, string emailTemplateId)
        {
            AreaId = areaId;
            RecipientId = recipientId;
            RecipientGroupId = recipientGroupId;
            EmailTemplateId = emailTemplateId;
        }

        public string AreaId { get; set; }
        public string RecipientId { get; set; }
        public string RecipientGroupId { get; set; }
        public string EmailTemplateId { get; set; }
    }
}
