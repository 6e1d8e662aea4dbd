/*
 * Loads one report schedule's stored settings by id from its repository and copies them into this
 * object's settable properties.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.Utility;
using System;

namespace FensaTix.v3.Domain.Objects
{
    public class ReportScheduler
    {
        public string Name { get; set; }
        /// <summary>
        /// The id of the report to run, taken from the settings' ReportId.
        /// </summary>
        public long Report { get; set; }
        public long Frequency { get; set; }
        public string FrequencyValue { get; set; }
        public DateTime ScheduleTime { get; set; }
        public bool Active { get; set; }
        public string OutputTemplate { get; set; }
        public string Recipients { get; set; }
        public ReportScheduler(long Id)
        {
            var repo = new ReportSchedulerSettingsRepository();
            ReportSchedulerSettings info = repo.GetOneById(Id);
            // A lookup that comes back missing stops construction with an exception, so callers
            // get either a filled scheduler or no object.
            if (info.IsNullOrEmpty()) { throw new Exception("Report scheduler not found"); }

            Name = info.Name;
            Report = info.ReportId;
            Frequency = info.Frequency;
            FrequencyValue = info.FrequencyValue;
            // The stored Schedule value lands here under a different name.
            ScheduleTime = info.Schedule;
            Active = info.Active;
            OutputTemplate = info.OutputTemplate;
            Recipients = info.Recipients;

        }

    }
}
