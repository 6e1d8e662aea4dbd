/*
 * Turns a stored rule into a scheduled Airflow job that runs footfall-based auto-scaling for a set
 * of branches. The constructor parses the rule's Params JSON into a private parameter object. The
 * create, update and delete hooks all address the job by one id built from the rule Id. On
 * creation, the branches' records are scanned to find which branch closes last in UTC. A daily
 * cron half an hour after that close is then placed, with the parameters, into the template's
 * replacement values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.DomainObject;
using FensaTix.Repository;
using FensaTix.Utility;

namespace ElleTec.DomainObject
{
    internal class ClientServer_AutoScalingOnFootfallCountProcessingRule : ClientServer_Rule
    {
        /// <summary>
        /// Set only in the constructor; later methods read branch ids and scaling options from it.
        /// </summary>
        private readonly ClientServer_AutoScalingOnFootfallCountProcessingRuleParams _paramObject;

        protected string AutoScalingOnFootfallCountProcessingRuleTemplate { get; set; } = "auto_scaling_on_footfall_count_processing_rule_template";
        public ClientServer_AutoScalingOnFootfallCountProcessingRule(Rules ruleEntity) : base(ruleEntity)
        {
            try
            {
                // Any deserialization failure is replaced by a plain exception with a fixed
                // message, so the inner error detail is not carried.
                _paramObject = Params.Deserialize<ClientServer_AutoScalingOnFootfallCountProcessingRuleParams>();
            }
            catch
            {
                throw new System.Exception("Failed to deserialize params");
            }
        }

        /// <summary>
        /// Create, update and delete must all yield the same id for one rule, so the id depends
        /// only on Id.
        /// </summary>
        protected string ConstructDagId()
        {
            return $"auto_scaling_on_footfall_count_processing__" +
                $"rule_{Id}";
        }

        public override void OnRuleCreated()
        {
            FensaTix.Service.ClientServer_AirflowService.CreateRule(AutoScalingOnFootfallCountProcessingRuleTemplate, ConstructDagId(), GetValuesToReplaceForPlacement());
        }

        public override void OnRuleUpdated()
        {
            // Only the active flag is pushed here; changed parameters are not placed into the
            // template again.
            FensaTix.Service.ClientServer_AirflowService.SetActiveRule(ConstructDagId(), IsActive);
        }

        public override void OnRuleDeleted()
        {
            FensaTix.Service.ClientServer_AirflowService.DeleteRule(ConstructDagId());
        }

        protected Dictionary<string, string> GetValuesToReplaceForPlacement()
        {
            FfBranchRepository ffBranchRepository = new FfBranchRepository();
            FfbranchOperatingHoursRepository ffbranchOperatingHoursRepository = new FfbranchOperatingHoursRepository();

            TimeSpan latestTime = new TimeSpan();
            long latestBranch = 0;

            foreach (long BranchId in this._paramObject.BranchIds)
            {
                // The branch's timezone name is first read as an Olson id; when that gives null,
                // the same name is read again through the Noda conversion.
                TimeZoneInfo currentBranchTimezone = FensaTix.Utility.TORTELIOUtility.OlsonTimeZoneToTimeZoneInfo(ffBranchRepository.GetWhere(w => w.Id == BranchId).Select(w => w.Timezone).FirstOrDefault());
                if (currentBranchTimezone == null)
                {
                    currentBranchTimezone = FensaTix.Utility.TORTELIOUtility.NodaTimeZoneToTimeZoneInfo(ffBranchRepository.GetWhere(w => w.Id == BranchId).Select(w => w.Timezone).FirstOrDefault());
                }

                double offsetHours = currentBranchTimezone.BaseUtcOffset.TotalHours;
                // Day-off rows are left out, and Max throws if a branch has no remaining rows.
                var endTimes = ffbranchOperatingHoursRepository.GetWhere(w => w.BranchId == BranchId && !w.IsDayOff).Select(w => w.EndTime);
                DateTime branchLatestEndTime = endTimes.Max();

                // The UTC close is measured from the start of the day before the local date, so
                // a close that crosses UTC midnight still ranks after same-day closes.
                DateTime scheduleTime = TimeZoneInfo.ConvertTimeToUtc(branchLatestEndTime, currentBranchTimezone);
                // Example: a 21:00 local close at UTC+2 becomes 19:00 UTC on the same date, so the
                // span from the previous midnight is 1 day 19 hours.
                TimeSpan utcLatestEndTime = scheduleTime - branchLatestEndTime.Date.AddDays(-1);
                // The comparison starts from zero; every measured close is later, so the first
                // branch always sets LatestBranch.
                int checkTimeCompare = TimeSpan.Compare(utcLatestEndTime, latestTime);

                // The comparison is strict, so of two equal closes the first branch is kept, and a
                // repeated branch id does not replace itself.
                if (checkTimeCompare > 0)
                {
                    latestTime = utcLatestEndTime;
                    latestBranch = BranchId;
                }
            }

            // Add 30 minutes later
            latestTime = latestTime.Add(new TimeSpan(0, 30, 0));

            // Hours and Minutes wrap past midnight: a latest close of 23:45 UTC plus 30 minutes
            // gives a span past a whole day, which becomes minute 15, hour 0, so the job runs
            // early the next UTC day.
            int timeHour = latestTime.Hours;
            int timeMin = latestTime.Minutes;

            // Five-field cron of minute and hour with daily wildcards; for a span of 1 day 19:30
            // the Days part is dropped, giving "30 19 * * *". With no branch ids the loop never
            // runs, which gives "30 0 * * *" and a LatestBranch of 0.
            string cron = $"{timeMin} {timeHour} * * *";

            Dictionary<string, string> d = new Dictionary<string, string>
            {
                { "DagId", ConstructDagId() },
                { "DagDescription", "Auto Scaling On Footfall Count Processing Rule" },
                { "BranchId", "[" + string.Join(", ", this._paramObject.BranchIds) + "]"  },
                { "ApprovalBeforeAction", this._paramObject.ApprovalBeforeAction.ToString() },
                { "ScalingMethod", this._paramObject.ScalingMethod },
                { "SelectedMetric", this._paramObject.SelectedMetric },
                { "Scale", !this._paramObject.Scale.HasValue ? "0" :_paramObject.Scale.ToString() },
                { "SpecificHourEnabled", this._paramObject.SpecificHourEnabled.ToString() },
                { "SpecificHourScalings", this._paramObject.SpecificHourScalings == null ? "None" : Newtonsoft.Json.JsonConvert.SerializeObject(this._paramObject.SpecificHourScalings) },
                { "Cron", cron },
                { "LatestBranch", latestBranch.ToString() },
                { "RuleId", this.Id.ToString() }
            };

            return d;
        }

        /// <summary>
        /// Holds the rule's Params as deserialized in the constructor; every field is copied as
        /// text into the template values.
        /// </summary>
        private class ClientServer_AutoScalingOnFootfallCountProcessingRuleParams
        {
            public List<long> BranchIds { get; set; }
            public bool ApprovalBeforeAction { set; get; }
            public string ScalingMethod { get; set; }
            public string SelectedMetric { get; set; }
            public int? Scale { set; get; }
            public bool SpecificHourEnabled { get; set; }
            public List<SpecificHourScalings> SpecificHourScalings { get; set; }
        }

        /// <summary>
        /// One entry of the per-hour scaling list, which reaches the template only inside the
        /// serialized JSON.
        /// </summary>
        private class SpecificHourScalings
        {
            public List<int> DayOfWeek { get; set; }
            public string Time { get; set; }
            public int Value { get; set; }
        }
    }
}
