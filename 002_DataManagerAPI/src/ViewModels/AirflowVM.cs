using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// Airflow's answer to a list of a DAG's runs.
    /// </summary>
    public class DagRunObj
    {
        public List<DagRunsVM> dag_runs { get; set; } = new List<DagRunsVM>();
    }

    public class DagRunsVM
    {
        public string dag_run_id { get; set; }
        public string execution_date { get; set; }
    }

    /// <summary>
    /// A live occupancy message for the Pulsar topic of live occupancy data.
    /// </summary>
    public class CameraLiveOccupancyData
    {
        public long InValue { get; set; }
        public string OutputTopicName { get; set; }
        public string UploadedUTCDateTime { get; set; }
        public string UploadedLocalDateTime { get; set; }
        public string DataType { get; set; }
    }

    /// <summary>
    /// A metric code's live-data settings: whether it gets a midnight checkpoint, and its site and area topics.
    /// </summary>
    public class MetricCodeViewModel
    {
        public string MetricCode { get; set; }
        public bool NeedChkPntOn12am { get; set; }
        public string SiteOutputTopicName { get; set; }
        public string AreaOutputTopicName { get; set; }
    }
}
