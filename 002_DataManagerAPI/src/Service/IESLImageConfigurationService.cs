using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Saves or removes the display-screen settings, amenities and images of one area.
    /// </summary>
    public interface IESLImageConfigurationService
    {
        ApiResponse SaveAreaSpaceConfiguration(SaveObj areaSpaceConfigObj, AccessToken DecryptedAccessToken);
        ApiResponse DeleteAreaSpaceConfiguration(long AreaId, AccessToken DecryptedAccessToken);
    }
}
