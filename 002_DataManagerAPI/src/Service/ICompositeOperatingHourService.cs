/*
 * Declares one call that takes a token string and returns a MethodResponse.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;

namespace DataManagerAPI.Service
{
    public interface ICompositeOperatingHourService
    {
        ViewModels.MethodResponse GetBranchOperatingHour(string AToken);
    }
}
