using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One chart series: a value per x-axis point, stacked with the series of the same Stack.
    /// </summary>
    public class GraphData
    {
        public string Name { get; set; }
        public List<int> Data { get; set; }
        public string Stack { get; set; }
    }

    /// <summary>
    /// Chart series with the labels of their x-axis.
    /// </summary>
    public class GraphDataWithXAxis
    {
        public List<GraphData> Data { get; set; }
        public List<string> xAxis { get; set; }
    }

    /// <summary>
    /// A chart series with, per x-axis point, the target of that point (a tuner's target).
    /// </summary>
    public class GraphDataWithTarget
    {
        public string Name { get; set; }
        public List<int> Data { get; set; }
        public string Stack { get; set; }
        public List<int> Target { get; set; }
    }

    /// <summary>
    /// Chart series with targets, with the labels of their x-axis.
    /// </summary>
    public class TargetGraphDataWithXAxis
    {
        public List<GraphDataWithTarget> Data { get; set; }
        public List<string> xAxis { get; set; }
    }

    /// <summary>
    /// The count of one day.
    /// </summary>
    public class EmptyData
    {
        public DateTime DateTime { get; set; }
        public int Data { get; set; }
    }

    /// <summary>
    /// One public holiday.
    /// </summary>
    public class PublicHolidayVM
    {
        public DateTime? Date { get; set; }
    }

    /// <summary>
    /// A worker of a job role in the ERP (a tuner): the ERP user id, the name and the daily target.
    /// </summary>
    public class JobRoleDetailVM
    {
        public long OdooUserId { get; set; }
        public string Name { get; set; }
        public int Target { get; set; }
    }

    /// <summary>
    /// The site discrepancy of a region (or of all sites) on a day: sites, in and out counts, (in - out) / in in percent.
    /// </summary>
    public class SiteDiscrepancySummaryVM
    {
        public string Region { get; set; }
        public DateTime Date { get; set; }
        public int SiteCount { get; set; }
        public long InCount { get; set; }
        public long OutCount { get; set; }
        public double Discrepancy { get; set; }
    }
}
