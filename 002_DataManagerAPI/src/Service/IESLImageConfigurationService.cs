/*
 * Declares deletion of an area's stored display configuration, amenities and image, scoped by the
 * caller's access token.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    public partial interface IESLImageConfigurationService
    {
        ApiResponse DeleteAreaSpaceConfiguration(long AreaId, AccessToken DecryptedAccessToken);
    }
}
