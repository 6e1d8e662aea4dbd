using System.Collections.Generic;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// The metric codes' live-data settings, read from MetricCodes.json in the folder of Config.json.
    /// </summary>
    public static class MetricHelper
    {
        public static List<MetricCodeViewModel> GetList =>
            new Utility.ConvertFileContentToObjects<MetricCodeViewModel>().MapContentToObjects(Utility.RetailCamModulesConfigDirPath() + "MetricCodes.json");
    }
}
