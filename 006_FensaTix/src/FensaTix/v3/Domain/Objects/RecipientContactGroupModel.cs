/*
 * Describes a recipient contact group. All its numeric fields are nullable, and CompanyId is a
 * string here even though it is numeric in other models.
 */
using FensaTix.TORTELIOEnum;
using System;

namespace FensaTix.v3.Domain.Objects
{
    public class RecipientContactGroupModel
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public long? Type { get; set; }
        public int? IsDeleted { get; set; }
        public int? EntityType { get; set; }
        public string CompanyId { get; set; }
        public int? Category { get; set; }
    }
}
