/*
 * Describes device profiles by key, category, name and where they are visible. VerificationViewVM
 * extends VerificationView with a DeviceProfileId, and DeviceProfileDetailsVM pairs that id with a
 * serial.
 */
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    public class DeviceProfileVM
    {
        public string ProfileKey { get; set; }
        public int Category { get; set; }
        public string ProfileName { get; set; }
        public List<string> VisibleIn { get; set; }
    }

    public class VerificationViewVM : Databases.RetailCamControlPanel.VerificationView
    {
        public string DeviceProfileId { get; set; }
    }

    public class DeviceProfileDetailsVM
    {
        public string DeviceProfileId { get; set; }
        public string Serial { get; set; }
    }
}
