using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The messages sent through the message gateways, kept for a resend.
    /// </summary>
    public class MessageJobsRepository : Repository<RetailCamControlPanelContext, MessageJobs>
    {
    }
}
