using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Database.CentralServerControl;

namespace FensaTix.Repository.CentralServerControl
{
    /// <summary>
    /// The servers, in the central server control database.
    /// </summary>
    public class CSC_FfserversRepository : Repository<CentralServerControlContext, Ffservers>
    {
    }
}
