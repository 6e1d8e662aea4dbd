/*
 * Planner job states valued 1 to 5. VerifySolution, at 5, comes after Completed and Failed by
 * value.
 */
namespace VelbeMex.Enums
{
    public enum PlannerJobStatus
    {
        Created = 1,
        Planning = 2,
        Completed = 3,
        Failed = 4,
        VerifySolution = 5,
    }
}
