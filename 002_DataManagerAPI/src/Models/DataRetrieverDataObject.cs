using System;

namespace DataManagerAPI.Models
{
    /// <summary>
    /// One value of a metric for an id at a time, with the thresholds and graph bounds it is shown with.
    /// </summary>
    public class DataRetrieverDataObject
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string PropertyName { get; set; }
        public DateTime ValueDateTime { get; set; }
        public object Value { get; set; }
        public int? Threshold1 { get; set; }
        public int? Threshold2 { get; set; }
        public int? GraphMinValue { get; set; }
        public int? GraphMaxValue { get; set; }
        public DateTime? StartTime { get; set; }
    }
}
