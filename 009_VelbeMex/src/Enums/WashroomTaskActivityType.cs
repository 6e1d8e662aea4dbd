/*
 * Washroom task actions: creating (0, the default) or completing (1) a task.
 */
namespace VelbeMex.Enums
{ 
    public enum WashroomTaskActivityType
    {
        CreateTask = 0,
        CompleteTask = 1
    }
}
