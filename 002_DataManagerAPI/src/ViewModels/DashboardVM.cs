using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One row of a Cube.js chart query (ResponseIndex: the result set it came from); TempData holds the x-axis label a grouping gives it.
    /// </summary>
    public class ChartData
    {
        public int ResponseIndex { get; set; }
        public string AreaId { get; set; }
        public string AreaName { get; set; }
        public string AreaGroupId { get; set; }
        public string AreaGroupName { get; set; }
        public string BranchId { get; set; }
        public string BranchName { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public double PFC01 { get; set; }
        public double PFC01_1 { get; set; }
        public double PFC01_11 { get; set; }
        public double PFC01_12 { get; set; }
        public double PFC01_21 { get; set; }
        public double PFC02 { get; set; }
        public double PFC02_1 { get; set; }
        public double PFC02_11 { get; set; }
        public double PFC02_12 { get; set; }
        public double PFC02_21 { get; set; }
        public double SFC03_1 { get; set; }
        public double PFC05 { get; set; }
        public double PFC05_11 { get; set; }
        public double PSO01 { get; set; }
        public double PSO01_1 { get; set; }
        public double PSO01_11 { get; set; }
        public double PSO01_12 { get; set; }
        public double PSO01_21 { get; set; }
        public double PSO05_1 { get; set; }
        public double PSO05_11 { get; set; }
        public double PSO05_12 { get; set; }
        public double PSO05_21 { get; set; }
        public double PSO05 { get; set; }
        public double PSO05_T2 { get; set; }
        public double SSO02 { get; set; }
        public double PSO08 { get; set; }
        public double SSU02 { get; set; }
        public double SSU03 { get; set; }
        public double SSU06 { get; set; }
        public double SSU01 { get; set; }
        public double SSU01_AVG { get; set; }
        public double SSU01_MAX { get; set; }
        public double OccupiedSpaceCount { get; set; }
        public double SpaceCount { get; set; }
        public double SSU05 { get; set; }
        public double FullyOccupiedDuration { get; set; }
        public double Duration { get; set; }
        public string IsOperating { get; set; }
        public string IsSpecialOp { get; set; }
        public string IsWeekday { get; set; }
        public string OperateDate { get; set; }
        public DateTime Time { get; set; }
        public string Week { get; set; }
        public string Year { get; set; }
        public string YearQuarter { get; set; }
        public string YearMonth { get; set; }
        public string YearMonthWeek { get; set; }
        public string YearMonthDay { get; set; }
        public string TempData { get; set; }
    }

    /// <summary>
    /// The entities a chart covers: all of them, or the ids at one granularity (company, branch, area).
    /// </summary>
    public class Entities
    {
        public bool AllEntity { get; set; }
        public string EntityGranularity { get; set; }
        public List<string> EntityIds { get; set; }
    }

    /// <summary>
    /// The filters of a LoadChartData request.
    /// </summary>
    public class ChartPayload
    {
        public Entities Entities { get; set; }
        public List<string> Metric { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public string TimeInterval { get; set; }
        public bool Stacked { get; set; }
        public List<string> CompareYears { get; set; }
    }

    /// <summary>
    /// An x-axis granularity and its aggregation level.
    /// </summary>
    public class AxisDimension
    {
        public string AggregationLevel { get; set; }
        public string AxisGranularity { get; set; }
    }

    /// <summary>
    /// The filters of a LoadTimeSeriesComparisonData request: a main and a comparison date range.
    /// </summary>
    public class TimeSeriesComparisonPayload
    {
        public Entities Entities { get; set; }
        public List<string> Metric { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public string CompareStartDateTime { get; set; }
        public string CompareEndDateTime { get; set; }
        public string TimeInterval { get; set; }
        public List<AxisDimension> AxisDimension { get; set; }
        public bool OnlyOperating { get; set; }
        public bool Stacked { get; set; }
    }

    /// <summary>
    /// One x-axis label with the value of the main range and of the comparison range.
    /// </summary>
    public class TimeSeriesComparisonResponse
    {
        public string Time { get; set; }
        public object Value { get; set; }
        public object CompareValue { get; set; }
    }

    /// <summary>
    /// The entity level of a dataset request and the ids at that level.
    /// </summary>
    public class Granularity
    {
        public string GranularityCode { get; set; }
        public List<string> GranularityIds { get; set; }
    }

    /// <summary>
    /// The filters of a LoadDatasetData or LoadPivotDatasetData request.
    /// </summary>
    public class DatasetPayload
    {
        public string CompanyId { get; set; }
        public string Dashboard { get; set; }
        public string DatasetCode { get; set; }
        public List<string> Metric { get; set; }
        public Granularity Granularity { get; set; }
        public List<string> GranularityCode { get; set; }
        public List<string> TimeResolution { get; set; }
        public List<string> ComparisonPeriod { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public string EventStartDateTime { get; set; }
        public string EventEndDateTime { get; set; }
        public string EventEvaluationStartDateTime { get; set; }
        public string EventEvaluationEndDateTime { get; set; }
    }

    /// <summary>
    /// One row of a dataset cube (Series: the label of the date range it came from).
    /// </summary>
    public class DatasetData
    {
        public int ResponseIndex { get; set; }
        public string Series { get; set; }
        public long AreaId { get; set; }
        public string AreaName { get; set; }
        public long AreaGroupId { get; set; }
        public string AreaGroupName { get; set; }
        public long BranchId { get; set; }
        public string BranchName { get; set; }
        public long SiteGroupId { get; set; }
        public string SiteGroupName { get; set; }
        public long CompanyId { get; set; }
        public string CompanyName { get; set; }
        public int PFC01_11 { get; set; }
        public int PFC02_11 { get; set; }
        public int PFC01_3001 { get; set; }
        public int PFC01_5001 { get; set; }
        public int SFC04_11 { get; set; }
        public int PFC05 { get; set; }
        public int PFC21 { get; set; }
        public int PFC22 { get; set; }
        public double PWA01 { get; set; }
        public double SWA02 { get; set; }
        public double PWA03 { get; set; }
        public double PFC27 { get; set; }
        public double PFH05 { get; set; }
        public double SWA04 { get; set; }
        public double SWA05 { get; set; }
        public double SWA06 { get; set; }
        public double SWA07 { get; set; }
        public double PFC07 { get; set; }
        public double PFC08 { get; set; }
        public double SFC09 { get; set; }
        public int IsOperating { get; set; }
        public int IsWeekDay { get; set; }
        public int IsPublicHoliday { get; set; }
        public DateTime Time { get; set; }
        public string DateString { get; set; }
        public string DateStringSequence { get; set; }
        public int DayNumber { get; set; }
        public string DayShortMonthName { get; set; }
        public string DayShortMonthNameSequence { get; set; }
        public string WeekNumber { get; set; }
        public string ShortMonthName { get; set; }
        public string ShortMonthNameSequence { get; set; }
        public string DayOfWeekName { get; set; }
        public int DayOfWeek { get; set; }
        public int WeekDayNumber { get; set; }
        public string HourMinute { get; set; }
    }

    /// <summary>
    /// A metric before, during and after an event, with the changes in percent.
    /// </summary>
    public class BeforeAndAfterPivot
    {
        public string Series { get; set; }
        public double BeforeEvent { get; set; }
        public double DuringEvent { get; set; }
        public double AfterEvent { get; set; }
        public double DuringVsBeforeEventData { get; set; }
        public double AfterVsDuringEventData { get; set; }
    }

    /// <summary>
    /// A dataset (Cube.js cube) a company may chart, with its metrics.
    /// </summary>
    public class DatasetVM
    {
        public string DatasetCode { get; set; }
        public string DatasetName { get; set; }
        public List<DatasetMetricVM> Metric { get; set; }
    }

    /// <summary>
    /// A metric (measure) of a dataset.
    /// </summary>
    public class DatasetMetricVM
    {
        public string MetricCode { get; set; }
        public string MetricName { get; set; }
    }
}
