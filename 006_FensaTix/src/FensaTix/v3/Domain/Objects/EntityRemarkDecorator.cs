/*
 * Exposes the fields of a stored remark read-only. It lets a subclass for each entity type write
 * and read that type's extra detail through two virtual methods.
 */
using System;
using FensaTix.Database.Remark;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// A remark on an entity; the subclass of its entity type keeps and reads the detail of that type.
    /// </summary>
    public class EntityRemarkDecorator
    {
        private readonly EntityRemark _entityRemark;

        public EntityRemarkDecorator(EntityRemark entityRemark)
        {
            _entityRemark = entityRemark;
        }

        public string Id => _entityRemark.Id;
        public string EntityType => _entityRemark.EntityType;
        public string EntityTypeId => _entityRemark.EntityTypeId;
        public string Remark => _entityRemark.Remark;
        public string RemarkType => _entityRemark.RemarkType;
        public DateTime? RemarkDateTime => _entityRemark.RemarkDateTime;
        public long? UserId => _entityRemark.UserId;
        public string UserType => _entityRemark.UserType;
        public bool? IsInternal => _entityRemark.IsInternal;
        /// <summary>
        /// The detail is read on first use and then cached. A null result is not cached, so
        /// GetDetail runs again on the next read.
        /// </summary>
        public object Detail => _detail ??= GetDetail();
        private object _detail;

        /// <summary>
        /// The base type stores no detail and reads none. A subclass overrides both to add its own.
        /// </summary>
        public virtual void SaveDetail(EntityRemark entityRemark) { }
        protected virtual object GetDetail() { return null; }
    }
}
