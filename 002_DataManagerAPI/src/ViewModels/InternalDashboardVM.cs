using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One graph of the internal dashboard: its title and its figures.
    /// </summary>
    public class InternalDashboardVM
    {
        public string GraphType { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// Answered calls of one agent on one day, with the ids of the FreePBX rows counted.
    /// </summary>
    public class DailyCallDataVM
    {
        public string Datetime { get; set; }
        public int Year { get; set; }
        public int count { get; set; }
        public List<long> IDs { get; set; }
    }

    /// <summary>
    /// Calls counted in one band, with the ids of the FreePBX rows counted.
    /// </summary>
    public class IncomingCallDataVM
    {
        public int count { get; set; }
        public List<long> IDs { get; set; }
    }

    /// <summary>
    /// Missed calls of one day, split into hour windows.
    /// </summary>
    public class DailyMissCallVM
    {
        public string Date { get; set; }
        public List<object> HourlyData { get; set; }
    }

    public class ResponseDataVM
    {
        public object Data { get; set; }
    }
}
