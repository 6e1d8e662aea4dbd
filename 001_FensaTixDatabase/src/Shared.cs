using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;

namespace Database
{
    /// <summary>
    /// The shared query service DataRetrieverService.GetData reads and writes through (Shared.queryDataService,
    /// Database.Shared.queryDataService): each access a QueryDataService over a new RetailCamControlPanel context.
    /// </summary>
    public static class Shared
    {
        public static QueryDataService queryDataService => new QueryDataService(new RetailCamControlPanelContext());
    }
}
