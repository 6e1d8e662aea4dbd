using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using VelbeMex.Enums;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// A washroom area with its metrics and its open cleaning tasks (those its last cleaning did not close); its
    /// progress follows the furthest of those tasks.
    /// </summary>
    public class WashroomArea
    {
        private readonly List<WashroomTasks> _openTasks;

        public WashroomArea(Ffareas area, IEnumerable<WashroomTasks> openTasks, IEnumerable<WashroomAreaMetrics> metrics)
        {
            Id = area.Id;
            Name = area.Name;
            _openTasks = openTasks.OrderBy(t => t.Id).ToList();
            MetricThresholdList = metrics.Select(m => new WashroomMetricThreshold
            {
                Id = m.Id,
                Metric = new WashroomMetric { MetricCode = m.MetricCode },
                ThresholdValue = m.ThresholdValue,
                CurrentValue = m.CurrentValue,
                LastUpdatedDateTime = m.LastUpdatedDateTime,
            }).ToList();
        }

        public long Id { get; }
        public string Name { get; }
        public List<WashroomMetricThreshold> MetricThresholdList { get; }

        /// <summary>
        /// Cleaning once a task is being (or was) cleaned, else accepted, else pending, else clean.
        /// </summary>
        public WashroomProgressStatus ProgressStatus
        {
            get
            {
                if (_openTasks.Any(t => t.Status == (int)WashroomTaskStatus.InProgress || t.Status == (int)WashroomTaskStatus.Completed))
                    return WashroomProgressStatus.Cleaning;
                if (_openTasks.Any(t => t.Status == (int)WashroomTaskStatus.Accepted))
                    return WashroomProgressStatus.TaskAccepted;
                if (_openTasks.Any(t => t.Status == (int)WashroomTaskStatus.Created))
                    return WashroomProgressStatus.TaskPending;
                return WashroomProgressStatus.Clean;
            }
        }

        /// <summary>
        /// The open tasks: active once accepted, completed once cleaned.
        /// </summary>
        public IEnumerable<WashroomTask> GetTaskList()
        {
            return _openTasks.Select(t => new WashroomTask
            {
                Id = t.Id,
                MetricCode = t.MetricCode,
                IsActive = t.Status == (int)WashroomTaskStatus.Accepted || t.Status == (int)WashroomTaskStatus.InProgress,
                IsCompleted = t.Status == (int)WashroomTaskStatus.Completed,
            });
        }
    }

    public class WashroomTask
    {
        public long Id { get; set; }
        public string MetricCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsCompleted { get; set; }
    }

    public class WashroomMetric
    {
        public string MetricCode { get; set; }
    }

    public class WashroomMetricThreshold
    {
        public long Id { get; set; }
        public WashroomMetric Metric { get; set; }
        public double ThresholdValue { get; set; }
        public double CurrentValue { get; set; }
        public System.DateTime LastUpdatedDateTime { get; set; }
    }

    /// <summary>
    /// An area group (an area that groups others) of a site, with the washroom areas it groups.
    /// </summary>
    public class WashroomAreaGroup
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public List<WashroomArea> AreaList { get; set; } = new List<WashroomArea>();

        /// <summary>
        /// The furthest progress of its areas.
        /// </summary>
        public WashroomProgressStatus ProgressStatus => AreaList.Count == 0 ? WashroomProgressStatus.Clean : AreaList.Max(a => a.ProgressStatus);
    }

    /// <summary>
    /// A site (branch) with its area groups.
    /// </summary>
    public class WashroomSite
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public List<WashroomAreaGroup> AreaGroupList { get; set; } = new List<WashroomAreaGroup>();
    }
}
