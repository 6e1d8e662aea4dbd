using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository.RetailCamControlPanel
{
    /// <summary>
    /// The system settings of this server.
    /// </summary>
    public class RCCP_SystemSettingRepository : Repository<RetailCamControlPanelContext, SystemSettings>
    {
        /// <summary>
        /// The value of the named setting; null when there is no such row.
        /// </summary>
        public string GetSettingValue(string settingName)
        {
            return GetOne(s => s.SettingName == settingName)?.SettingValue;
        }
    }
}
