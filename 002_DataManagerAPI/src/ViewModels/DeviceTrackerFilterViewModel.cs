/*
 * Filter text for tracking devices: branch, company and camera names plus a filter condition
 * string.
 */
namespace DataManagerAPI.ViewModels
{
    public class DeviceTrackerFilterViewModel
    {
        public string BranchName { get; set; }
        public string CompanyName { get; set; }
        public string CameraName { get; set; }
        public string FilterCondition { get; set; }
    }
}
