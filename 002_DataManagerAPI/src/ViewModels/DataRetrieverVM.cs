using System;
using System.Collections.Generic;
using System.Diagnostics;
using DataManagerAPI.EnumItem;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One request of the data retriever: which metric, for which level and ids, over which time and interval.
    /// </summary>
    public class DataRetrieverTypeVM
    {
        public string MetricCode { get; set; }
        public MetricCode MetricCodeEnum { get; set; }
        public DataRetrievalLevel DataLevel { get; set; }
        public DataRetrievalLevel? ObtainLevel { get; set; }
        public List<string> IDs { get; set; } = new List<string>();
        public string DataInterval { get; set; }
        public int DataIntervalValue { get; set; }
        public int? ObtainInterval { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime? FillDataFromThisDate { get; set; }
        public DateTime? FillDataTillThisDate { get; set; }
    }

    /// <summary>
    /// The thresholds of one metric, and the single value asked for (Data) where the metric code names one.
    /// </summary>
    public class ReturnDataVM
    {
        public double Threshold1 { get; set; }
        public double Threshold2 { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// One metric to pull through the data objects: level, ids, time range, interval and how values are summed.
    /// </summary>
    public class DataRetrieverInputVM
    {
        public DataRetrievalLevel Type { get; set; }
        public List<string> TypeIds { get; set; } = new List<string>();
        public string MetricCode { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public AggregationLevel DataInterval { get; set; }
        public int DataIntervalValue { get; set; }
        public TimeMode TimeMode { get; set; }
        public SumMode SumBy { get; set; }
    }

    /// <summary>
    /// The values pulled per metric code, and the operating hours and thresholds when asked for.
    /// </summary>
    public class DataRetrieverOutputVM
    {
        public Dictionary<string, List<DataObjectVM>> Data { get; set; } = new Dictionary<string, List<DataObjectVM>>();
        public ConfigurationVM Configuration { get; set; }
    }

    /// <summary>
    /// One value of a metric for a level and id at a time.
    /// </summary>
    public class DataObjectVM
    {
        public DataRetrievalLevel Type { get; set; }
        public string TypeId { get; set; }
        public string GroupName { get; set; }
        public DateTime ValueDateTime { get; set; }
        public long Timestamp { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The key values are grouped by: level, id and time; two keys with the same values are equal.
    /// </summary>
    public class IDDateTimeVM
    {
        public DataRetrievalLevel Type { get; set; }
        public string ID { get; set; }
        public DateTime ValueDateTime { get; set; }

        public override bool Equals(object obj)
        {
            return obj is IDDateTimeVM other && Type == other.Type && ID == other.ID && ValueDateTime == other.ValueDateTime;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Type, ID, ValueDateTime);
        }
    }

    /// <summary>
    /// The operating hours and thresholds that go with pulled data.
    /// </summary>
    public class ConfigurationVM
    {
        public List<OperatingHourVM> OperatingHours { get; set; } = new List<OperatingHourVM>();
        public List<MetricThresholdOutput> ThresholdList { get; set; } = new List<MetricThresholdOutput>();
    }

    /// <summary>
    /// One operating-hour row; key is "Level_Id" of the branch or area it belongs to.
    /// </summary>
    public class OperatingHourVM
    {
        public string key { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int Day { get; set; }
        public bool isDayOff { get; set; }
    }

    /// <summary>
    /// One minute of occupancy as the post-count script reads and writes it.
    /// </summary>
    public class OccupancyForPython
    {
        public long Timestamp { get; set; }
        public double Occupancy { get; set; }
    }

    /// <summary>
    /// A branch or area to analyse, its local end of the last hour and its operating hours of that day.
    /// </summary>
    public class SiteInfoVM
    {
        public DataRetrievalLevel Type { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public long AreaId { get; set; }
        public DateTime LocalLastHourEndTime { get; set; }
        public List<Databases.RetailCamControlPanel.FfbranchOperatingHours> OperatingHours { get; set; } = new List<Databases.RetailCamControlPanel.FfbranchOperatingHours>();
    }

    /// <summary>
    /// What every analysis input names: the metric code.
    /// </summary>
    public class TypeMetricVM
    {
        public string MetricCode { get; set; }
    }

    /// <summary>
    /// The input of the occupancy health-check script for one branch or area.
    /// </summary>
    public class PythonAnalysisInputVM : TypeMetricVM
    {
        public string TypeId { get; set; }
        public DataRetrievalLevel Type { get; set; }
        public List<PythonAnalysisDataVM> Data { get; set; } = new List<PythonAnalysisDataVM>();
        public SpaceOccupancyConfigurationVM Configuration { get; set; }
    }

    public class PythonAnalysisDataVM
    {
        public DateTime ValueDateTime { get; set; }
        public int Occupancy { get; set; }
        public int PreCountOccupancy { get; set; }
    }

    public class SpaceOccupancyConfigurationVM
    {
        public List<OperatingHourVM> OperatingHours { get; set; } = new List<OperatingHourVM>();
        public ThresholdVM Threshold { get; set; }
    }

    public class ThresholdVM
    {
        public int Threshold1 { get; set; }
        public int Threshold2 { get; set; }
    }

    /// <summary>
    /// The issues the health-check script found.
    /// </summary>
    public class PythonSiteHealthCheckResponse
    {
        public DataRetrievalLevel Type { get; set; }
        public string TypeId { get; set; }
        public string MetricCode { get; set; }
        public List<PythonSiteHealthCheckResult> Result { get; set; } = new List<PythonSiteHealthCheckResult>();
    }

    public class PythonSiteHealthCheckResult
    {
        public DateTime StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public AnalyzeType AnalyzeType { get; set; }
        public double? Score { get; set; }
    }

    /// <summary>
    /// The answer of a predictive-analysis script run.
    /// </summary>
    public class PythonPredictiveResponse
    {
        public List<object> Result { get; set; } = new List<object>();
    }

    /// <summary>
    /// The response file of the pre-count training script.
    /// </summary>
    public class PythonPrecountTrainingResponse
    {
        public string status { get; set; }
        public string errorMessage { get; set; }
    }

    /// <summary>
    /// Which pre-count model to train and where the trained model goes.
    /// </summary>
    public class TrainPreCountPayload
    {
        public int Type { get; set; }
        public long TypeId { get; set; }
        public int PrecountType { get; set; }
        public string TrainedModelOutput { get; set; }
    }

    /// <summary>
    /// The response file a script writes beside its output: whether it succeeded.
    /// </summary>
    public class ProcessImportedFileResponse
    {
        public bool IsSuccessful { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// A program to run with its arguments, and what it wrote to its output and error streams.
    /// </summary>
    public class ProcessManagerVM
    {
        public string programPath { get; set; }
        public string arguments { get; set; }
        public string processResponseFilePath { get; set; }
        public ProcessStartInfo psi { get; set; }
        public string results { get; set; }
        public string errors { get; set; }
    }
}
