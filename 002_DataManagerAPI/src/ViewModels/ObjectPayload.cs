/*
 * Describes a metric data request as plain settable classes: ObjectPayload nests one
 * ObjectDimension, ObjectSplit and ObjectTime plus a list of MetricCodeVM. Every list and nested
 * object starts non-null, so a new payload can be filled without null checks.
 */
using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// What a metric data object pulls: the entities, how the result is split, the time range and the metric codes.
    /// </summary>
    public class ObjectPayload
    {
        public ObjectDimension Dimension { get; set; } = new ObjectDimension();
        public ObjectSplit Split { get; set; } = new ObjectSplit();
        public ObjectTime Time { get; set; } = new ObjectTime();
        public List<MetricCodeVM> MetricCodes { get; set; } = new List<MetricCodeVM>();
    }

    /// <summary>
    /// Entity filters kept as string lists, each starting empty.
    /// </summary>
    public class ObjectDimension
    {
        public List<string> Company { get; set; } = new List<string>();
        public List<string> BranchGroup { get; set; } = new List<string>();
        public List<string> Branch { get; set; } = new List<string>();
        public List<string> AreaGroup { get; set; } = new List<string>();
        public List<string> Area { get; set; } = new List<string>();
        public List<string> IOTDevice { get; set; } = new List<string>();
        public List<string> ComponentSerial { get; set; } = new List<string>();
    }

    public class ObjectSplit
    {
        public bool Company { get; set; }
        public bool Branch { get; set; }
        public bool Area { get; set; }
        /// <summary>
        /// A free string with no default, so it stays null unless set.
        /// </summary>
        public string TimeResolution { get; set; }
    }

    public class ObjectTime
    {
        /// <summary>
        /// Start and End default to DateTime.MinValue when unset.
        /// </summary>
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public class MetricCodeVM
    {
        public string MetricCode { get; set; }
        /// <summary>
        /// One metric code may carry several aggregation modes.
        /// </summary>
        public List<string> AggregationMode { get; set; } = new List<string>();
    }
}
