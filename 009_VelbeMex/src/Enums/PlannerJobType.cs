/*
 * Planner job kinds: the checkout planner at 1 and the washroom planner at 2.
 */
namespace VelbeMex.Enums
{
    public enum PlannerJobType
    {
        CheckoutPlanner = 1,
        WashroomPlanner = 2,
    }
}
