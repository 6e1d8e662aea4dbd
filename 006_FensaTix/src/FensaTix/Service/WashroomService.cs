/*
 * Reads a company's live branches, areas, area groupings, open tasks and metrics and builds them
 * into a tree of sites, area groups and areas. It also moves cleaning tasks through their statuses
 * with the repositories it holds as fields, which every method shares. The steps go in order:
 * CreateTask adds a Created task, AcceptTasks moves Created to Accepted, StartCleaning moves
 * Accepted to InProgress, CompleteTask may finish one task, and CompleteCleaning closes the area's
 * cleaning. Each step picks only open tasks at the status before it and throws when it finds none,
 * so a step called out of order fails instead of skipping ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.DomainObject;
using FensaTix.Repository;
using VelbeMex.Enums;

namespace FensaTix.Service
{
    /// <summary>
    /// Washroom cleaning: the sites, area groups and areas of a company with their metrics and tasks, and the task
    /// steps, in this order: a task is created, accepted, cleaned (StartCleaning), completed; CompleteCleaning closes
    /// the area's tasks.
    /// </summary>
    public class WashroomService
    {
        private readonly FfbranchesRepository _branchRepository = new FfbranchesRepository();
        private readonly FfareasRepository _areaRepository = new FfareasRepository();
        private readonly AreaGroupingConfigurationsRepository _areaGroupingRepository = new AreaGroupingConfigurationsRepository();
        private readonly WashroomTasksRepository _taskRepository = new WashroomTasksRepository();
        private readonly WashroomAreaMetricsRepository _metricRepository = new WashroomAreaMetricsRepository();

        /// <summary>
        /// The company's sites, each with its area groups (areas that group others) and the areas they group.
        /// </summary>
        public IEnumerable<WashroomSite> GetSiteList(long companyId)
        {
            // Only branches that are not deleted count; their ids limit every query below.
            var branches = _branchRepository.GetWhere(b => b.CompanyId == companyId && !b.IsDeleted);
            var branchIds = branches.Select(b => b.Id).ToList();
            // The areas are keyed by id so later steps can look up a group's parent and its
            // children by id.
            var areas = _areaRepository.GetWhere(a => branchIds.Contains(a.BranchId) && !a.IsDeleted).ToDictionary(a => a.Id);
            var areaIds = areas.Keys.ToList();
            // A grouping is kept only when both its parent and its child are among these live
            // areas, so the areas[...] lookups below always find their key.
            var groupings = _areaGroupingRepository.GetWhere(g => areaIds.Contains(g.ParentAreaId) && areaIds.Contains(g.ChildAreaId));
            // Only child areas carry tasks and metrics in the tree, so only their ids are used to
            // fetch them.
            var childIds = groupings.Select(g => g.ChildAreaId).Distinct().ToList();
            // A lookup gives an empty sequence for an absent key, so an area with no open tasks or
            // metrics gets empty lists instead of an error.
            var tasks = _taskRepository.GetWhere(t => childIds.Contains(t.AreaId) && !t.IsClosed).ToLookup(t => t.AreaId);
            var metrics = _metricRepository.GetWhere(m => childIds.Contains(m.AreaId)).ToLookup(m => m.AreaId);

            // A group goes under the site of its parent area, and a child listed there may belong
            // to another branch of the company. For example, groupings 10→12, 10→11 and 10→11 give
            // one group 10 with areas 11 and 12, deduplicated and sorted by id.
            return branches.OrderBy(b => b.Id).Select(branch => new WashroomSite
            {
                Id = branch.Id,
                Name = branch.BranchName,
                AreaGroupList = groupings
                    .Where(g => areas[g.ParentAreaId].BranchId == branch.Id)
                    .GroupBy(g => g.ParentAreaId)
                    .OrderBy(g => g.Key)
                    .Select(group => new WashroomAreaGroup
                    {
                        Id = group.Key,
                        Name = areas[group.Key].Name,
                        AreaList = group.Select(g => g.ChildAreaId).Distinct().OrderBy(id => id)
                            .Select(id => new WashroomArea(areas[id], tasks[id], metrics[id])).ToList(),
                    }).ToList(),
            }).ToList();
        }

        /// <summary>
        /// How many open tasks of the company's areas stand at each step.
        /// </summary>
        public object GetTaskCountInfo(long companyId)
        {
            // Deleted branches and areas are left out, as in GetSiteList.
            var branchIds = _branchRepository.GetWhere(b => b.CompanyId == companyId && !b.IsDeleted).Select(b => b.Id).ToList();
            var areaIds = _areaRepository.GetWhere(a => branchIds.Contains(a.BranchId) && !a.IsDeleted).Select(a => a.Id).ToList();
            // Closed tasks are left out, so Completed counts finished tasks that CompleteCleaning
            // has not yet closed.
            var tasks = _taskRepository.GetWhere(t => areaIds.Contains(t.AreaId) && !t.IsClosed);
            return new
            {
                Created = tasks.Count(t => t.Status == (int)WashroomTaskStatus.Created),
                Accepted = tasks.Count(t => t.Status == (int)WashroomTaskStatus.Accepted),
                InProgress = tasks.Count(t => t.Status == (int)WashroomTaskStatus.InProgress),
                Completed = tasks.Count(t => t.Status == (int)WashroomTaskStatus.Completed),
            };
        }

        /// <summary>
        /// Adds a task at the Created status for a live area, or throws when the area is missing or
        /// deleted.
        /// </summary>
        public void CreateTask(long areaId, string metricCode, WashroomTaskTriggerType triggerType)
        {
            if (_areaRepository.GetOne(a => a.Id == areaId && !a.IsDeleted) == null)
            {
                throw new Exception($"Area {areaId} not found.");
            }
            // One timestamp is used for both times, so a new task shows equal created and updated
            // times.
            DateTime now = DateTime.UtcNow;
            _taskRepository.Create(new WashroomTasks
            {
                AreaId = areaId,
                MetricCode = metricCode,
                TriggerType = (int)triggerType,
                Status = (int)WashroomTaskStatus.Created,
                CreatedUtcDateTime = now,
                UpdatedUtcDateTime = now,
            });
        }

        /// <summary>
        /// Accepts every created task of the area.
        /// </summary>
        public void AcceptTasks(long areaId)
        {
            MoveTasks(areaId, WashroomTaskStatus.Created, WashroomTaskStatus.Accepted, "No task to accept");
        }

        /// <summary>
        /// Starts cleaning every accepted task of the area.
        /// </summary>
        public void StartCleaning(long areaId)
        {
            MoveTasks(areaId, WashroomTaskStatus.Accepted, WashroomTaskStatus.InProgress, "No accepted task to start cleaning");
        }

        /// <summary>
        /// Completes one task of the area that is being cleaned.
        /// </summary>
        public void CompleteTask(long areaId, long taskId)
        {
            // The task must belong to the given area, be open and be InProgress. A missing task,
            // another area, a closed task or any other status all give the same error.
            var task = _taskRepository.GetOne(t => t.Id == taskId && t.AreaId == areaId && !t.IsClosed);
            if (task == null || task.Status != (int)WashroomTaskStatus.InProgress)
            {
                throw new Exception($"Task {taskId} of area {areaId} is not being cleaned.");
            }
            // The task stays open, so it still shows in the site list and the counts until
            // CompleteCleaning closes it.
            task.Status = (int)WashroomTaskStatus.Completed;
            task.UpdatedUtcDateTime = DateTime.UtcNow;
            _taskRepository.Update(task);
        }

        /// <summary>
        /// Completes the tasks of the area still being cleaned and closes every task of this cleaning.
        /// </summary>
        public void CompleteCleaning(long areaId)
        {
            // Only tasks that cleaning has reached are picked: InProgress and Completed. Created
            // and Accepted tasks of the area stay open.
            var tasks = _taskRepository.GetWhere(t => t.AreaId == areaId && !t.IsClosed
                && (t.Status == (int)WashroomTaskStatus.InProgress || t.Status == (int)WashroomTaskStatus.Completed));
            // Throws when no task of the area has reached InProgress.
            if (tasks.Count == 0)
            {
                throw new Exception($"No cleaning started in area {areaId}.");
            }
            DateTime now = DateTime.UtcNow;
            foreach (var task in tasks)
            {
                // InProgress tasks become Completed and Completed ones stay so. Each is closed and
                // drops out of GetSiteList and GetTaskCountInfo.
                task.Status = (int)WashroomTaskStatus.Completed;
                task.IsClosed = true;
                task.UpdatedUtcDateTime = now;
                _taskRepository.Update(task);
            }
        }

        /// <summary>
        /// Sets the current value of the area's metric back to zero.
        /// </summary>
        public void ResetAreaMetricCurrentValue(long areaId, string metricCode)
        {
            // Takes one metric matching both area and code, and throws when none matches.
            var metric = _metricRepository.GetOne(m => m.AreaId == areaId && m.MetricCode == metricCode);
            if (metric == null)
            {
                throw new Exception($"Metric {metricCode} of area {areaId} not found.");
            }
            metric.CurrentValue = 0;
            metric.LastUpdatedDateTime = DateTime.UtcNow;
            _metricRepository.Update(metric);
        }

        /// <summary>
        /// Moves every open task of the area at status 'from' to 'to' with one shared timestamp and
        /// saves each one. For example, area 5 with two Created tasks: AcceptTasks makes both
        /// Accepted, and a second call throws "No task to accept in area 5.".
        /// </summary>
        private void MoveTasks(long areaId, WashroomTaskStatus from, WashroomTaskStatus to, string noneMessage)
        {
            var tasks = _taskRepository.GetWhere(t => t.AreaId == areaId && !t.IsClosed && t.Status == (int)from);
            if (tasks.Count == 0)
            {
                throw new Exception($"{noneMessage} in area {areaId}.");
            }
            DateTime now = DateTime.UtcNow;
            foreach (var task in tasks)
            {
                task.Status = (int)to;
                task.UpdatedUtcDateTime = now;
                _taskRepository.Update(task);
            }
        }
    }
}
