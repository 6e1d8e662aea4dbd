using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.OData.Edm;

namespace DataManagerAPI.Controllers.OData
{
    /// <summary>
    /// An entity set of the rccp_odi route (Startup.GetEdmModel) over RetailCamControlPanelContext: GET with the query
    /// options that Startup enables. A set's controller is named after the set.
    /// </summary>
    public abstract class RccpODataController<TEntity> : ODataController where TEntity : class
    {
        protected readonly RetailCamControlPanelContext Db;

        protected RccpODataController(RetailCamControlPanelContext db)
        {
            Db = db;
        }

        [EnableQuery(MaxExpansionDepth = 4)]
        public IQueryable<TEntity> Get()
        {
            return Db.Set<TEntity>().AsNoTracking();
        }

        /// <summary>
        /// The entity whose EDM key (which is not always the table's key) has this value.
        /// </summary>
        protected TEntity FindByKey<TKey>(TKey key)
        {
            var entityType = (IEdmEntityType)Request.GetModel().FindDeclaredType(typeof(TEntity).FullName);
            string keyName = entityType.Key().Single().Name;
            ParameterExpression entity = Expression.Parameter(typeof(TEntity), "e");
            MemberExpression keyProperty = Expression.Property(entity, keyName);
            BinaryExpression isKey = Expression.Equal(keyProperty, Expression.Convert(Expression.Constant(key, typeof(TKey)), keyProperty.Type));
            return Db.Set<TEntity>().FirstOrDefault(Expression.Lambda<Func<TEntity, bool>>(isKey, entity));
        }
    }

    /// <summary>
    /// An entity set that the Odata gateway also writes: POST, PATCH and DELETE by key.
    /// </summary>
    public abstract class RccpWritableODataController<TEntity, TKey> : RccpODataController<TEntity> where TEntity : class
    {
        protected RccpWritableODataController(RetailCamControlPanelContext db) : base(db)
        {
        }

        /// <summary>
        /// Answers 200 with the created row as a one-row collection ({"value": [row]}), which is what the Odata gateway reads.
        /// </summary>
        public IActionResult Post([FromBody] TEntity entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            Db.Set<TEntity>().Add(entity);
            Db.SaveChanges();
            return Ok(new List<TEntity> { entity });
        }

        public IActionResult Patch([FromODataUri] TKey key, Delta<TEntity> delta)
        {
            TEntity entity = FindByKey(key);
            if (entity == null)
            {
                return NotFound();
            }
            delta.Patch(entity);
            Db.SaveChanges();
            return Updated(entity);
        }

        public IActionResult Delete([FromODataUri] TKey key)
        {
            TEntity entity = FindByKey(key);
            if (entity == null)
            {
                return NotFound();
            }
            Db.Set<TEntity>().Remove(entity);
            Db.SaveChanges();
            return NoContent();
        }
    }
}
