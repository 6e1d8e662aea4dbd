using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The email schedules of the reports.
    /// </summary>
    public class ReportSchedulerSettingsRepository : Repository<RetailCamControlPanelContext, ReportSchedulerSettings>
    {
        public ReportSchedulerSettings GetOneById(long id)
        {
            return GetOne(w => w.Id == id);
        }
    }
}
