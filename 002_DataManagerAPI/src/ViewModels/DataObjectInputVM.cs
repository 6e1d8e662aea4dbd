using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One widget's data request: the widget and its query (DataRetrieverService cross-API retrieval).
    /// </summary>
    public class DataObjectInputVM
    {
        public string WidgetId { get; set; }
        public InputData Query { get; set; }
    }

    /// <summary>
    /// The query of a widget: the level (Type) with the ids or codes selected at that level, the time window and
    /// the metrics to fetch.
    /// </summary>
    public class InputData
    {
        public EnumItem.DataRetrievalLevel Type { get; set; }
        public List<long> TypeId { get; set; } = new List<long>();
        public List<string> TypeCode { get; set; } = new List<string>();
        public ObjectTime ValueDateTime { get; set; }
        public List<MetricVM> Metric { get; set; } = new List<MetricVM>();
    }

    /// <summary>
    /// One metric of a query: its query id (MetricType or QueryType), source and code.
    /// </summary>
    public class MetricVM
    {
        public int QueryId { get; set; }
        public EnumItem.DataRetrievalDataSource DataSource { get; set; }
        public string MetricCode { get; set; }
    }

    /// <summary>
    /// A widget's answer: its rows and, for the maps, what goes with them (Meta).
    /// </summary>
    public class DataObjectOutputVM
    {
        public string WidgetId { get; set; }
        public List<OutputData> DataList { get; set; } = new List<OutputData>();
        public object Meta { get; set; }
    }

    /// <summary>
    /// The live in-count of a branch at one time.
    /// </summary>
    public class LiveInCountVM
    {
        public long BranchId { get; set; }
        public DateTime ValueDateTime { get; set; }
        public int totalin { get; set; }
    }

    /// <summary>
    /// The occupancy of a branch at one time.
    /// </summary>
    public class OccupancyCountVM
    {
        public long BranchId { get; set; }
        public DateTime ValueDateTime { get; set; }
        public int occupancy { get; set; }
    }
}
