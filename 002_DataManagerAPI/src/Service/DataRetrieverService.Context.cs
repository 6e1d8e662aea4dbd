using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// The constructor and the context fields that the parts of DataRetrieverService share (no part holds them; callers
    /// build it as new DataRetrieverService(context)). The data retrieval issue may bring the same members: keep one.
    /// </summary>
    public partial class DataRetrieverService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;
        private readonly QueryDataService queryDataService;

        public DataRetrieverService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
            queryDataService = new QueryDataService(retailCamControlPanelContext);
        }
    }
}
