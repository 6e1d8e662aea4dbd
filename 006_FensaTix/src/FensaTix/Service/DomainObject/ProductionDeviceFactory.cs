/*
 * Looks up the commission record for a device serial and wraps it in a new ProductionDevice,
 * throwing when no record matches that serial.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using System;

namespace FensaTix.Service.DomainObject
{
    public static class ProductionDeviceFactory
    {
        public static ProductionDevice CreateInstance(String deviceSerial)
        {
            FfcommissionRepository _Repo = new FfcommissionRepository();
            // A new repository is built on each call, so no lookup result is reused between calls.
            Ffcommissions entity = _Repo.GetOneByDeviceSerial(deviceSerial);
            if (entity != null)
            {
                return new ProductionDevice(entity);
            }
            else
            {
                // A missing record raises a plain Exception instead of returning null, so callers
                // must catch it.
                throw new Exception("Entity not found");
            }            
        }
    }
}
