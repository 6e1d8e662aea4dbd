/*
 * Reads and writes device Wi-Fi SSID detail rows through one CentralServerControlContext kept for
 * the repository's life, so every method shares one change tracker. Serial ties the methods
 * together: Upsert finds a row by it, Update copies it from the stored row into the incoming one,
 * and GetByDeviceSerial filters on it.
 */
using FensaTix.Database.CentralServerControl;
using System.Collections.Generic;
using System.Linq;

namespace FensaTix.Repository
{
    public class DeviceWifiSsidDetailRepository
    {
        private readonly CentralServerControlContext db;

        public DeviceWifiSsidDetailRepository()
        {
           db = new CentralServerControlContext();
        }

        private void Update(DeviceWifiSsidDetail existingEntity, DeviceWifiSsidDetail newEntity)
        {
            using var transaction = db.Database.BeginTransaction();
            // Copies Serial rather than an Id, so SetValues writes newEntity's other properties
            // onto the tracked row while the matched Serial stays as stored.
            newEntity.Serial = existingEntity.Serial;
            db.Entry(existingEntity).CurrentValues.SetValues(newEntity);
            transaction.Commit();
            db.SaveChanges();
        }

        public void Create(DeviceWifiSsidDetail entity)
        {
            using var transaction = db.Database.BeginTransaction();
            db.DeviceWifiSsidDetail.Add(entity);
            db.SaveChanges();
            transaction.Commit();
        }

        public void CreateRange(List<DeviceWifiSsidDetail> entity)
        {
            using var transaction = db.Database.BeginTransaction();
            db.DeviceWifiSsidDetail.AddRange(entity);
            db.SaveChanges();
            transaction.Commit();
        }

        public void DeleteRange(List<DeviceWifiSsidDetail> entity)
        {
            using var transaction = db.Database.BeginTransaction();
            // RemoveRange marks each entity deleted, and the rows go out in one SaveChanges. A
            // failure there leaves the transaction uncommitted, so it is rolled back on dispose.
            db.DeviceWifiSsidDetail.RemoveRange(entity);
            db.SaveChanges();
            transaction.Commit();
        }

        /// <summary>
        /// Update if exist, otherwise insert
        /// </summary>
        /// <param name="newEntity"></param>
        public void Upsert(DeviceWifiSsidDetail newEntity)
        {
            var existing = db.DeviceWifiSsidDetail.FirstOrDefault(x => x.Serial == newEntity.Serial);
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
        /// Get all the data
        /// </summary>
        /// <returns></returns>
        public List<DeviceWifiSsidDetail> GetAll()
        {
            return db.DeviceWifiSsidDetail.OrderByDescending(o => o.Serial).ToList();
        }

        /// <summary>
        /// Get the data of a device serial
        /// </summary>
        /// <returns></returns>
        public List<DeviceWifiSsidDetail> GetByDeviceSerial(string chipSerial)
        {
            // The chipSerial argument is compared with the Serial column. An empty list comes back
            // when nothing matches.
            return db.DeviceWifiSsidDetail.Where(x => x.Serial == chipSerial).ToList();
        }
    }
}
