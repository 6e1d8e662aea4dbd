using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository.RetailCamControlPanel
{
    /// <summary>
    /// The support service plans offered to the companies.
    /// </summary>
    public class RCCP_SupportServicePlanRepository : Repository<RetailCamControlPanelContext, SupportServicePlans>
    {
        public SupportServicePlans GetById(long id)
        {
            return GetOne(w => w.Id == id);
        }
    }
}
