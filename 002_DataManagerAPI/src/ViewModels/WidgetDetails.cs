using System.Collections.Generic;
using DataManagerAPI.EnumItem;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// A dashboard widget and the company, branch or area it shows; the data-integrity check fills in the rest.
    /// </summary>
    public class WidgetDetails
    {
        public string WidgetId { get; set; }
        public WidgetTypeId TypeId { get; set; }
    }

    /// <summary>
    /// What a widget shows (level and id) and, once checked, its name, whether it is out of operating hours, how
    /// many devices it has and which of them are online but not synced.
    /// </summary>
    public class WidgetTypeId
    {
        public DataRetrievalGranularity Type { get; set; }
        public long TypeId { get; set; }
        public string TypeName { get; set; }
        public bool IsOutOfOperatingHour { get; set; }
        public int TotalDevice { get; set; }
        public List<string> OfflineDevices { get; set; } = new List<string>();
    }
}
