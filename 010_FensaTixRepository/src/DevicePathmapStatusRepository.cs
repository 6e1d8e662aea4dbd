using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The state of each device's path map collection.
    /// </summary>
    public class DevicePathmapStatusRepository : Repository<RetailCamControlPanelContext, DevicePathmapStatus>
    {
        /// <summary>
        /// A device has one status row: this updates the row of the device's serial, or adds it.
        /// </summary>
        public new void Upsert(DevicePathmapStatus newEntity)
        {
            DevicePathmapStatus existing = GetOne(w => w.DeviceSerial == newEntity.DeviceSerial);
            if (existing == null)
            {
                Create(newEntity);
            }
            else
            {
                Update(existing, newEntity);
            }
        }
    }
}
