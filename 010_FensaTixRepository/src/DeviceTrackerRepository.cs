/*
 * Reads and writes device tracker rows through one RetailCamControlPanelContext kept for the
 * repository's life. Upsert matches on CompanySerial rather than Id. Update then copies the stored
 * Id into the incoming entity and overwrites the tracked row's values with it.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaTix.Repository
{
    public class DeviceTrackerRepository
    {
        private readonly RetailCamControlPanelContext db;

        public DeviceTrackerRepository()
        {
           db = new RetailCamControlPanelContext();
        }

        public void Create(DeviceTrackers entity)
        {
            using var transaction = db.Database.BeginTransaction();
            db.DeviceTrackers.Add(entity);
            db.SaveChanges();
            transaction.Commit();
        }

        /// <summary>
        /// Public, but existingEntity must be an instance that this repository's context is
        /// tracking, such as one from its Get methods. SetValues copies newEntity's properties onto
        /// it by name.
        /// </summary>
        public void Update(DeviceTrackers existingEntity, DeviceTrackers newEntity)
        {
            using var transaction = db.Database.BeginTransaction();
            newEntity.Id = existingEntity.Id;
            db.Entry(existingEntity).CurrentValues.SetValues(newEntity);
            transaction.Commit();
            db.SaveChanges();
        }


        /// <summary>
        /// Get all the data
        /// </summary>
        /// <returns></returns>
        public List<DeviceTrackers> GetAll()
        {
            return db.DeviceTrackers.OrderByDescending(o => o.CompanySerial).ToList();
        }

        public DeviceTrackers GetOneByDeviceSerial(string deviceSerial)
        {
            return db.DeviceTrackers.Where(w => w.CompanySerial == deviceSerial).FirstOrDefault();
        }

        /// <summary>
        /// Looks up by the Serial column, unlike GetOneByDeviceSerial, which uses CompanySerial.
        /// Both return null when nothing matches.
        /// </summary>
        public DeviceTrackers GetOneByChipSerial(string chipSerial)
        {
            return db.DeviceTrackers.Where(w => w.Serial == chipSerial).FirstOrDefault();
        }

        public void Upsert(DeviceTrackers newEntity)
        {
            // If several rows share the CompanySerial, only the first one found is updated.
            var existing = db.DeviceTrackers.FirstOrDefault(x => x.CompanySerial == newEntity.CompanySerial);
            if (existing == null)
            {
                Create(newEntity);
            }
            else
            {
                Update(existing, newEntity);
            }
        }

        /// <summary>
        /// Get data by condition
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public List<DeviceTrackers> GetWhere(System.Linq.Expressions.Expression<Func<DeviceTrackers, bool>> where)
        {
            return db.DeviceTrackers.Where(where).ToList();
        }
    }
}
