using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository.RetailCamControlPanel
{
    /// <summary>
    /// The apps deployed for the companies.
    /// </summary>
    public class RCCP_AppInstanceRepository : Repository<RetailCamControlPanelContext, AppInstances>
    {
        /// <summary>
        /// Updates the row with the instance's Id, or inserts it (a new Id is given then), and gives back the instance.
        /// </summary>
        public new AppInstances Upsert(AppInstances entity)
        {
            base.Upsert(entity);
            return entity;
        }
    }
}
