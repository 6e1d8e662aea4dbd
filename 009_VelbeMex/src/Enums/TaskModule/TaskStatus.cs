/*
 * Lifecycle states of a task, with fixed values 1 to 4.
 */
namespace VelbeMex.Enums.TaskModule
{
    public enum TaskStatus
    {
        Created = 1,
        Completed = 2,
        Snooze = 3,
        Failed = 4
    }
}
