/*
 * Schedules are ReportSchedulerSettings rows whose ReportId points at the report or dashboard to
 * send. Create and update copy every field from the view model through Fill, which joins the
 * recipient list into one comma-separated string that GetReportSchedule splits back. The two patch
 * methods re-point existing schedules. One spreads a schedule over several dashboards by cloning
 * it. The other creates a dashboard instance from a template for each schedule of an old report
 * and stores that instance's id in ReportId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.v3.Domain.Objects;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// The email schedules of reports and dashboards (ReportSchedulerSettings; Recipients kept comma-separated).
    /// </summary>
    public class ReportSchedulerManager
    {
        private readonly ReportSchedulerSettingsRepository _reportSchedulerSettingsRepository = new ReportSchedulerSettingsRepository();
        private readonly DashboardsRepository _dashboardsRepository = new DashboardsRepository();

        /// <summary>
        /// Adds the schedule and gives back its id.
        /// </summary>
        public object CreateReportSchedulerSettings(ReportSchedulerSettingVM reportSchedulerSettingVM)
        {
            var setting = new ReportSchedulerSettings();
            Fill(setting, reportSchedulerSettingVM);
            _reportSchedulerSettingsRepository.Create(setting);
            return setting.Id;
        }

        public object UpdateReportSchedulerSettings(ReportSchedulerSettingVM reportSchedulerSettingVM)
        {
            // Get throws for an unknown id, so an update never creates a row; the id comes from
            // the view model itself.
            ReportSchedulerSettings setting = Get(reportSchedulerSettingVM.Id);
            Fill(setting, reportSchedulerSettingVM);
            _reportSchedulerSettingsRepository.Update(setting);
            return setting.Id;
        }

        public object GetReportSchedule(long id)
        {
            ReportSchedulerSettings setting = Get(id);
            // A null or empty Recipients string reads back as an empty list, so a null stored by
            // Fill and an empty join both come back empty.
            return new ReportSchedulerSettingVM
            {
                Id = setting.Id,
                Name = setting.Name,
                ReportId = setting.ReportId,
                Schedule = setting.Schedule,
                Active = setting.Active,
                OutputTemplate = setting.OutputTemplate,
                Frequency = setting.Frequency,
                FrequencyValue = setting.FrequencyValue,
                ReportPeriod = setting.ReportPeriod,
                CompanyId = setting.CompanyId,
                Recipients = string.IsNullOrEmpty(setting.Recipients) ? new List<string>() : setting.Recipients.Split(',').ToList()
            };
        }

        public object GetReportScheduler(long id)
        {
            // Builds the ReportScheduler object from the id directly, without the not-found check
            // that Get makes.
            return new ReportScheduler(id);
        }

        /// <summary>
        /// Moves an email schedule from its report to the dashboards: the schedule sends the first dashboard, and a copy
        /// of it is added for each other one.
        /// </summary>
        public void PatchReportSchedulerFromEmailSchdule(long oldId, List<long> dashboardIds)
        {
            // The schedule is loaded before the list is checked, so an unknown id fails first even
            // when the list is empty.
            ReportSchedulerSettings setting = Get(oldId);
            if (dashboardIds == null || dashboardIds.Count == 0)
            {
                throw new Exception("No dashboard given");
            }
            // For ids [7, 8, 9], copies are created for 8 and 9, then the original is re-pointed
            // at 7, giving three schedules.
            foreach (long dashboardId in dashboardIds.Skip(1))
            {
                // The copies get every setting field except Id, so each becomes a new row.
                _reportSchedulerSettingsRepository.Create(new ReportSchedulerSettings
                {
                    Name = setting.Name,
                    ReportId = dashboardId,
                    Frequency = setting.Frequency,
                    FrequencyValue = setting.FrequencyValue,
                    Schedule = setting.Schedule,
                    Active = setting.Active,
                    OutputTemplate = setting.OutputTemplate,
                    Recipients = setting.Recipients,
                    ReportPeriod = setting.ReportPeriod,
                    CompanyId = setting.CompanyId
                });
            }
            setting.ReportId = dashboardIds[0];
            _reportSchedulerSettingsRepository.Update(setting);
        }

        /// <summary>
        /// Gives the email schedules of an old report a dashboard instance of their own, saved from the new report
        /// template with the entity type as its parameters, and points each schedule at it.
        /// </summary>
        public void PatchDashboardInstanceFromEmailSchdule(long oldReportId, long newReportTemplateID, string entitytype)
        {
            // The template is looked up by id with no company check, and its company, folder and
            // content go to every instance.
            Dashboards template = _dashboardsRepository.GetOne(w => w.Id == newReportTemplateID && w.IsTemplate) ?? throw new Exception("Template not found");
            List<ReportSchedulerSettings> settings = _reportSchedulerSettingsRepository.GetWhere(w => w.ReportId == oldReportId);
            if (settings.Count == 0)
            {
                throw new Exception("Report scheduler not found");
            }
            foreach (ReportSchedulerSettings setting in settings)
            {
                // Parameters holds the entitytype string and IsPublish is set, so
                // DashboardManager.GetAccessibleDashboards lists the instance for the template's
                // company.
                var instance = new Dashboards
                {
                    IsTemplate = false,
                    ServerGuid = template.ServerGuid,
                    CompanyId = template.CompanyId,
                    TemplateId = template.Id,
                    FolderId = template.FolderId,
                    Name = setting.Name,
                    Content = template.Content,
                    Parameters = entitytype,
                    IsPublish = true,
                    CreatedUtcDateTime = DateTime.UtcNow
                };
                _dashboardsRepository.Create(instance);
                // Each schedule gets its own instance even when several share the old report, and
                // from then on ReportId holds that dashboard's id.
                setting.ReportId = instance.Id;
                _reportSchedulerSettingsRepository.Update(setting);
            }
        }

        private ReportSchedulerSettings Get(long id)
        {
            return _reportSchedulerSettingsRepository.GetOneById(id) ?? throw new Exception("Report scheduler not found");
        }

        private static void Fill(ReportSchedulerSettings setting, ReportSchedulerSettingVM vm)
        {
            setting.Name = vm.Name;
            setting.ReportId = vm.ReportId;
            setting.Frequency = vm.Frequency;
            setting.FrequencyValue = vm.FrequencyValue;
            setting.Schedule = vm.Schedule;
            setting.Active = vm.Active;
            setting.OutputTemplate = vm.OutputTemplate;
            setting.ReportPeriod = vm.ReportPeriod;
            setting.CompanyId = vm.CompanyId;
            // For example, ["r1","r2"] is stored as "r1,r2", and a null list is stored as null.
            setting.Recipients = vm.Recipients == null ? null : string.Join(",", vm.Recipients);
        }
    }
}
