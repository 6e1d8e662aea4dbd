using global::Database.Doris;
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace FensaTix.Repository
{
    /// <summary>
    /// Every method here opens and disposes its own DorisContext, so entities returned from this
    /// repository are no longer tracked by any context.
    /// </summary>
    public class DeviceHourlyAutoCountDataRepository
    {
        private readonly DorisContext db;
        public DeviceHourlyAutoCountDataRepository()
        {
        }

        /// <summary>
        /// Update and save update information to EntityFramework
        /// </summary>
        /// <param name="existingEntity">The model which already existed in the database</param>
        /// <param name="newEntity">The model which contents the modified value</param>
        private void Update(DeviceHourlyAutoCountData existingEntity, DeviceHourlyAutoCountData newEntity)
        {
            using (var db = new DorisContext())
            {
                // These six fields identify a row in Upsert. They are copied from the stored row
                // so SetValues leaves the match key unchanged, and only the remaining fields, such
                // as counts, change.
                newEntity.areaid = existingEntity.areaid;
                newEntity.branchid = existingEntity.branchid;
                newEntity.companyid = existingEntity.companyid;
                newEntity.serial = existingEntity.serial;
                newEntity.currentlocaltime = existingEntity.currentlocaltime;
                newEntity.heartbeatcount = existingEntity.heartbeatcount;

                // existingEntity was loaded by a context already disposed in Upsert. It is
                // attached to this new context before its values are set.
                db.DeviceHourlyAutoCountData.Attach(existingEntity);
                db.Entry(existingEntity).CurrentValues.SetValues(newEntity);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Get all the data
        /// </summary>
        /// <returns></returns>
        public List<DeviceHourlyAutoCountData> GetAll()
        {
            var tempExit = new List<DeviceHourlyAutoCountData>();
            using (var db = new DorisContext())
            {
                // Reads the entire table, and the context is disposed before the list is returned.
                tempExit = db.DeviceHourlyAutoCountData.ToList();
            }

            return tempExit;
        }

        /// <summary>
        /// Get data of where condition
        /// </summary>
        /// <param name="where">Condition to be filtered</param>
        /// <returns>Collection of DeviceHourlyAutoCountData</returns>
        public List<DeviceHourlyAutoCountData> GetWhere(Expression<Func<DeviceHourlyAutoCountData, bool>> where)
        {
            var tempExit = new List<DeviceHourlyAutoCountData>();
            using (var db = new DorisContext())
            {
                tempExit = db.DeviceHourlyAutoCountData.Where(where).ToList();
            }

            return tempExit;
        }

        /// <summary>
        /// Create new data and save create information to EntityFramework
        /// </summary>
        /// <param name="entity"></param>
        public void Create(DeviceHourlyAutoCountData entity)
        {
            using (var db = new DorisContext())
            {
                db.DeviceHourlyAutoCountData.Add(entity);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Create and return the created entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public DeviceHourlyAutoCountData CreateAndReturnEntity(DeviceHourlyAutoCountData entity)
        {
            // SaveChanges writes store-generated values onto the same instance, so the object
            // returned is the argument itself.
            Create(entity);
            var tempEntity = entity;
            return tempEntity;
        }

        /// <summary>
        /// Update if exist, otherwise insert
        /// </summary>
        /// <param name="newEntity"></param>
        public void Upsert(DeviceHourlyAutoCountData newEntity)
        {
            var existing = new DeviceHourlyAutoCountData();
            using (var db = new DorisContext())
            {
                // Row identity is the combination of area, branch, company, serial, local time and
                // heartbeat count. All six must match exactly, including the timestamp, or a new
                // row is created.
                existing = db.DeviceHourlyAutoCountData.FirstOrDefault(x =>
                newEntity.areaid == x.areaid &&
                newEntity.branchid == x.branchid &&
                newEntity.companyid == x.companyid &&
                newEntity.serial == x.serial &&
                newEntity.currentlocaltime == x.currentlocaltime &&
                newEntity.heartbeatcount == x.heartbeatcount);
            }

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
        /// delete DeviceHourlyAutoCountData
        /// </summary>
        /// <param name="entity">Entity to be deleted</param>
        public void Delete(DeviceHourlyAutoCountData entity)
        {
            using (var db = new DorisContext())
            {
                // Remove attaches the detached entity, so its key must match a stored row for the
                // delete to take effect.
                db.DeviceHourlyAutoCountData.Remove(entity);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Bulk insert in database
        /// </summary>
        /// <param name="model">list of data</param>
        public void BulkCreateDeviceHourlyAutoCountData(List<DeviceHourlyAutoCountData> model)
        {
            using (var db = new DorisContext())
            {
                // AddRange on the context infers the set from each entity's type. One SaveChanges
                // then inserts all the rows together.
                db.AddRange(model);
                db.SaveChanges();
            }
        }

        public void BulkUpdateDeviceHourlyAutoCountData(List<DeviceHourlyAutoCountData> model)
        {
            using (var db = new DorisContext())
            {
                // BulkUpdate from Z.EntityFramework.Extensions writes the rows directly to the
                // database, matching them by key.
                db.BulkUpdate(model);
                db.SaveChanges();
            }
        }
    }
}
