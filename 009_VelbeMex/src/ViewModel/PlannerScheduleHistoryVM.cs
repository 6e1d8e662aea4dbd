/*
 * Log record of planner schedule history with an integer planner type.
 */
namespace VelbeMex.ViewModel
{
    public class PlannerScheduleHistoryVM : LogBaseVM
    {
        public int PlannerType { get; set; }
    }
}
