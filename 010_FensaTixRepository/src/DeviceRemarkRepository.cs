/*
 * Reads and writes device remark rows through one remarkContext, created with the repository and
 * kept for its whole life, so every query and save here goes through the same change tracker.
 * Upsert looks a row up by Id and hands the tracked match to Update, or passes the new entity to
 * Create when nothing matches. Update relies on that match still being tracked by the shared
 * context.
 */
using FensaTix.Database.Remark;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaTix.Repository
{
    public class DeviceRemarkRepository
    {
        /// <summary>
        /// Shared by all methods. Entities returned by the Get methods stay tracked by it, so edits
        /// made to them are written by the next SaveChanges that any method here runs.
        /// </summary>
        private readonly remarkContext db;
        public DeviceRemarkRepository()
        {
           db = new remarkContext();
        }

        private void Update(Database.Remark.DeviceRemark existingEntity, Database.Remark.DeviceRemark newEntity)
        {
            using var transaction = db.Database.BeginTransaction();
            // Copies the stored Id into the incoming entity so that SetValues, which copies every
            // matching property, does not try to change the tracked row's key.
            newEntity.Id = existingEntity.Id;
            db.Entry(existingEntity).CurrentValues.SetValues(newEntity);
            transaction.Commit();
            db.SaveChanges();
        }

        //create new
        public void Create(Database.Remark.DeviceRemark entity)
        {
            using var transaction = db.Database.BeginTransaction();
            db.DeviceRemark.Add(entity);
            db.SaveChanges();
            transaction.Commit();
        }

        /// <summary>
        /// Get one by device serial
        /// </summary>
        /// <param name="companySerial"></param>
        /// <returns></returns>
        public Database.Remark.DeviceRemark GetOneByDeviceSerial(string companySerial)
        {
            // Returns null when no row has this serial. With several matches the query sets no
            // order, so which row comes back is not fixed.
            return db.DeviceRemark.Where(s => s.CompanySerial == companySerial).FirstOrDefault();
        }

        /// <summary>
        /// Get all the data
        /// </summary>
        /// <returns></returns>
        public List<Database.Remark.DeviceRemark> GetAll()
        {
            return db.DeviceRemark.ToList();
        }

        /// <summary>
        /// Get data by condition
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public List<Database.Remark.DeviceRemark> GetWhere(System.Linq.Expressions.Expression<Func<Database.Remark.DeviceRemark, bool>> where)
        {
            return db.DeviceRemark.Where(where).ToList();
        }

        public void Upsert(Database.Remark.DeviceRemark newEntity)
        {
            var existing = db.DeviceRemark.FirstOrDefault(x => x.Id == newEntity.Id);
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
        /// Delete one entity
        /// </summary>
        /// <param name="entity"></param>
        public void Delete(Database.Remark.DeviceRemark entity)
        {
            using var transaction = db.Database.BeginTransaction();
            db.DeviceRemark.Remove(entity);
            db.SaveChanges();
            transaction.Commit();
        }
    }
}
