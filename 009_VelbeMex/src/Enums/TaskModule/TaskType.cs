/*
 * Categories of task, numbered implicitly from 1 (Installation) to 5 (Call).
 */
namespace VelbeMex.Enums.TaskModule
{
    public enum TaskType
    {
        Installation = 1,
        Washroom,
        Diagnostic,
        Incident,
        Call
    }
}
