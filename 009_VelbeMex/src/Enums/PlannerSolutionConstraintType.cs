/*
 * Constraint strength for a planner solution: Soft 1 or Hard 2.
 */
namespace VelbeMex.Enums
{
    public enum PlannerSolutionConstraintType
    {
        Soft = 1,
        Hard = 2,
    }
}
