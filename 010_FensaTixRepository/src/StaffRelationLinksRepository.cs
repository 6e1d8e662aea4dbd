using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The sites and areas each staff member works at.
    /// </summary>
    public class StaffRelationLinksRepository : Repository<RetailCamControlPanelContext, StaffRelationLinks>
    {
    }
}
