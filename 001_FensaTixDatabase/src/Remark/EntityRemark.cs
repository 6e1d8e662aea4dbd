/*
 * A remark on any kind of entity, chosen by the EntityType and EntityTypeId pair; unlike in
 * DeviceRemark, IsInternal here is a nullable bool.
 */
using System;

namespace FensaTix.Database.Remark
{
    public partial class EntityRemark
    {
        public string Id { get; set; }
        public string EntityType { get; set; }
        public string EntityTypeId { get; set; }
        public string Remark { get; set; }
        public string RemarkType { get; set; }
        public DateTime? RemarkDateTime { get; set; }
        public long? UserId { get; set; }
        public string UserType { get; set; }
        public bool? IsInternal { get; set; }
    }
}
