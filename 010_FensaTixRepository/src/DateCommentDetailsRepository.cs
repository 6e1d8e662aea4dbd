using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The date range details of date comments (DateComment).
    /// </summary>
    public class DateCommentDetailsRepository : Repository<RetailCamControlPanelContext, DateCommentDetails>
    {
    }
}
