/*
 * Models a suggested-schedule payload whose property names are lowercase. A
 * SetSuggestedScheduleParam holds a list of solutions and the settings they belong to. Each
 * solution carries a SolutionResponse with per-staff shifts and wages, a hard and soft integer
 * score, and a list of named, explained constraints. The settings list every staff member with an
 * hourly wage, hour limits and allowable work windows, plus time-stamped data points.
 */
using System;
using System.Collections.Generic;

namespace VelbeMex.ViewModel.PlannerModule
{
    public class SetSuggestedScheduleParam
    {
        public string id { get; set; }
        public int status { get; set; }
        public List<SuggestedScheduleSolution> solutions { get; set; }
        /// <summary>
        /// The timestamp stays a string and is never parsed into a DateTime here.
        /// </summary>
        public string timestamp { get; set; }
        public SuggestedScheduleSetting settings { get; set; }
    }

    public class SuggestedScheduleSolution
    {
        public SolutionResponse solution { get; set; }
        public SolutionScore score { get; set; }
        public List<SolutionConstraint> constraints { get; set; }
    }

    public class SolutionResponse
    {
        public DateTime date { get; set; }
        public int totalWages { get; set; }
        public List<SuggestedSolution> schedules { get; set; }
    }

    public class SolutionScore
    {
        public int hard { get; set; }
        public int soft { get; set; }
    }

    public class SolutionConstraint
    {
        public string type { get; set; }
        public string name { get; set; }
        public int score { get; set; }
        public string explanation { get; set; }
    }

    public class SuggestedSolution
    {
        public string staffId { get; set; }
        /// <summary>
        /// These DateTime fields are not nullable, so an omitted shift or break time reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public DateTime breakStartTime { get; set; }
        public DateTime breakEndTime { get; set; }
        public double wage { get; set; }
    }

    public class SuggestedScheduleSetting
    {
        public int duration { get; set; }
        public int totalHeadCount { get; set; }
        public List<StaffDetail> staffs { get; set; }
        public DateTime date { get; set; }
        /// <summary>
        /// One entry per time point, each holding the two integer values PFC23 and PFC24.
        /// </summary>
        public List<SuggestedScheduleData> datas { get; set; }
    }

    public class SuggestedScheduleData
    {
        public DateTime time { get; set; }
        public int PFC23 { get; set; }
        public int PFC24 { get; set; }
    }

    public class StaffDetail
    {
        public string id { get; set; }
        public double hourlyWage { get; set; }
        public int maxWorkingHours { get; set; }
        public int minWorkingHours { get; set; }
        public int availabilityScore { get; set; }
        public string shiftPreference { get; set; }
        /// <summary>
        /// Each entry is a start and end pair that bounds when this staff member can work.
        /// </summary>
        public List<AllowableStartEndDate> allowableWorkHours { get; set; }
    }

    public class AllowableStartEndDate
    {
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
    }
}
