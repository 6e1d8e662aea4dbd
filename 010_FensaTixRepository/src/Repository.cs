using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace FensaTix.Repository
{
    /// <summary>
    /// The rows of one entity in one context. A FensaTix repository named after its entity derives from this and adds
    /// the lookups its callers name. Each instance owns one context for its whole lifetime, so rows it returns stay
    /// tracked and can be passed back to Update or Delete.
    /// </summary>
    public class Repository<TContext, TEntity> where TContext : DbContext, new() where TEntity : class
    {
        protected readonly TContext db = new TContext();

        protected DbSet<TEntity> Set => db.Set<TEntity>();

        public List<TEntity> GetAll()
        {
            return Set.ToList();
        }

        public List<TEntity> GetWhere(Expression<Func<TEntity, bool>> where)
        {
            return Set.Where(where).ToList();
        }

        public TEntity GetOne(Expression<Func<TEntity, bool>> where)
        {
            return Set.FirstOrDefault(where);
        }

        public void Create(TEntity entity)
        {
            Set.Add(entity);
            db.SaveChanges();
        }

        public void CreateRange(IEnumerable<TEntity> entities)
        {
            Set.AddRange(entities);
            db.SaveChanges();
        }

        /// <summary>
        /// Copies the new values onto the stored row, keeping its key.
        /// </summary>
        public void Update(TEntity existingEntity, TEntity newEntity)
        {
            foreach (var key in db.Model.FindEntityType(typeof(TEntity)).FindPrimaryKey().Properties)
            {
                key.PropertyInfo.SetValue(newEntity, key.PropertyInfo.GetValue(existingEntity));
            }
            db.Entry(existingEntity).CurrentValues.SetValues(newEntity);
            db.SaveChanges();
        }

        public void Update(TEntity entity)
        {
            Set.Update(entity);
            db.SaveChanges();
        }

        /// <summary>
        /// Updates the row with the entity's key, or inserts the entity when there is none.
        /// </summary>
        public void Upsert(TEntity entity)
        {
            object[] keyValues = db.Model.FindEntityType(typeof(TEntity)).FindPrimaryKey().Properties
                .Select(p => p.PropertyInfo.GetValue(entity)).ToArray();
            TEntity existing = Set.Find(keyValues);
            if (existing == null)
            {
                Create(entity);
            }
            else
            {
                Update(existing, entity);
            }
        }

        public void Delete(TEntity entity)
        {
            Set.Remove(entity);
            db.SaveChanges();
        }

        public void DeleteRange(IEnumerable<TEntity> entities)
        {
            Set.RemoveRange(entities);
            db.SaveChanges();
        }
    }
}
