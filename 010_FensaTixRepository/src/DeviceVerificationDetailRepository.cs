/*
 * Reads and writes device verification detail rows through one RetailCamControlPanelContext kept
 * for the repository's life. Single and range writes each run SaveChanges inside a transaction
 * that is committed afterwards. Upsert finds a row by Serial and sends the tracked match to
 * Update, or the new entity to Create.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System.Collections.Generic;
using System.Linq;

namespace FensaTix.Repository
{
    public class DeviceVerificationDetailRepository
    {
        private readonly RetailCamControlPanelContext db;

        public DeviceVerificationDetailRepository()
        {
           db = new RetailCamControlPanelContext();
        }

        private void Update(DeviceVerificationDetails existingEntity, DeviceVerificationDetails newEntity)
        {
            using var transaction = db.Database.BeginTransaction();
            // Keeps the key equal to the tracked row's key so that SetValues only changes the
            // other columns.
            newEntity.Id = existingEntity.Id;
            db.Entry(existingEntity).CurrentValues.SetValues(newEntity);
            transaction.Commit();
            db.SaveChanges();
        }

        public void Create(DeviceVerificationDetails entity)
        {
            using var transaction = db.Database.BeginTransaction();
            db.DeviceVerificationDetails.Add(entity);
            db.SaveChanges();
            transaction.Commit();
        }

        public void CreateRange(List<DeviceVerificationDetails> entity)
        {
            // If SaveChanges throws, the transaction is disposed uncommitted and rolled back, so
            // none of the list's rows are kept.
            using var transaction = db.Database.BeginTransaction();
            db.DeviceVerificationDetails.AddRange(entity);
            db.SaveChanges();
            transaction.Commit();
        }

        public void DeleteRange(List<DeviceVerificationDetails> entity)
        {
            using var transaction = db.Database.BeginTransaction();
            db.DeviceVerificationDetails.RemoveRange(entity);
            db.SaveChanges();
            transaction.Commit();
        }

        /// <summary>
        /// Update if exist, otherwise insert
        /// </summary>
        /// <param name="newEntity"></param>
        public void Upsert(DeviceVerificationDetails newEntity)
        {
            // Several rows can share a Serial, since GetByDeviceSerial returns a list. Only the
            // first match found is updated here.
            var existing = db.DeviceVerificationDetails.FirstOrDefault(x => x.Serial == newEntity.Serial);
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
        public List<DeviceVerificationDetails> GetAll()
        {
            return db.DeviceVerificationDetails.OrderByDescending(o => o.Serial).ToList();
        }

        /// <summary>
        /// Get the data of a device serial
        /// </summary>
        /// <returns></returns>
        public List<DeviceVerificationDetails> GetByDeviceSerial(string Serial)
        {
            // Returns an empty list, not null, when no row has this serial.
            return db.DeviceVerificationDetails.Where(x => x.Serial == Serial).ToList();
        }
    }
}
