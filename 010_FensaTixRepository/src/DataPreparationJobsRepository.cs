using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The data prepared for patching jobs.
    /// </summary>
    public class DataPreparationJobsRepository : Repository<RetailCamControlPanelContext, DataPreparationJobs>
    {
    }
}
