/*
 * Creates a new entity remark with a fresh GUID id and the current time. It stores the base
 * record, then lets the type-specific decorator save its details.
 */
using FensaTix.Database.Remark;
using FensaTix.Repository;
using VelbeMex.ViewModel;
using FensaTix.v3.Domain.Objects;
using System;

namespace FensaTix.v3.Domain.Services
{
    public class EntityRemarkManager
    {
        private readonly EntityRemarkRepository _entityRemarkRepository;

        public EntityRemarkManager()
        {
            _entityRemarkRepository = new EntityRemarkRepository();
        }

        public EntityRemarkDecorator AddEntityRemark(EntityRemarkVM entityRemarkVM)
        {
            Guid guid = Guid.NewGuid();

            // RemarkDateTime uses server local time, not UTC, and UserId must be present or .Value
            // throws.
            EntityRemark entityRemark = new EntityRemark()
            {
                Id = guid.ToString(),
                EntityType = entityRemarkVM.EntityType,
                EntityTypeId = entityRemarkVM.EntityTypeId,
                Remark = entityRemarkVM.Remark,
                RemarkDateTime = DateTime.Now,

                UserId = entityRemarkVM.UserId.Value,
                UserType = entityRemarkVM.UserType,
                RemarkType = entityRemarkVM.RemarkType,
                IsInternal = entityRemarkVM.IsInternal
            };

            // The decorator is created first, so an unsupported entity type throws before anything
            // is written.
            EntityRemarkDecorator entityRemarkInstance = EntityRemarkFactory.CreateInstance(entityRemark);
            _entityRemarkRepository.Upsert(entityRemark);
            // Runs after the base record is upserted; if it fails, the base remark stays stored
            // without its details.
            entityRemarkInstance.SaveDetail(entityRemark);

            return entityRemarkInstance;
        }
    }
}
