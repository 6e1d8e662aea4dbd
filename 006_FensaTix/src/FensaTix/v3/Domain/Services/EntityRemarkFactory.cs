/*
 * Turns a stored entity remark into the decorator for its entity type, either from a given record
 * or by loading one by id.
 */
using FensaTix.Database.Remark;
using FensaTix.Repository;
using FensaTix.v3.Domain.Objects;
using System;

namespace FensaTix.v3.Domain.Services
{
    public static class EntityRemarkFactory
    {
        public static EntityRemarkDecorator CreateInstance(EntityRemark entityRemark)
        {
            // Matching is an exact, case-sensitive string compare; only "Device" is supported, and
            // any other type throws.
            switch (entityRemark.EntityType)
            {
                case "Device":
                    return new DeviceRemarkDetails(entityRemark);
                default:
                    throw new Exception("Entity type not found");
            }
        }

        /// <summary>
        /// Loads the record by id, then maps it through CreateInstance.
        /// </summary>
        public static EntityRemarkDecorator GetInstance(string id)
        {
            EntityRemarkRepository entityRemarkRepository = new EntityRemarkRepository();
            EntityRemark entityRemark = entityRemarkRepository.GetOneById(id);
            return CreateInstance(entityRemark);
        }
    }
}
