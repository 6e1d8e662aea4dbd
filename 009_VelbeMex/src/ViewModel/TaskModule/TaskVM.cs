/*
 * Task log entry: a string id, the task type, a task id, a UTC creation time that defaults to
 * construction time, a log status, an untyped Detail and a version string.
 */
using VelbeMex.Enums.LogModule;
using VelbeMex.Enums.TaskModule;
using System;

namespace VelbeMex.ViewModel.TaskModule
{
    public class TaskVM
    {
        public string Id { get; set; }
        public TaskType DataType { get; set; }
        public string TaskId { get; set; }
        public DateTime? CreatedUtcDateTime { set; get; } = DateTime.UtcNow;
        public LogStatusEnum Status { get; set; }
        public object Detail { get; set; }
        public string Version { get; set; }
    }
}
