using System;

namespace FensaTix.Database.Billing
{
    /// <summary>
    /// One credit of a type held by a billing entity; ConsumedUtcDateTime is set when it is used.
    /// </summary>
    public partial class Credits
    {
        public long Id { get; set; }
        public int Type { get; set; }
        public int EntityType { get; set; }
        public string EntityTypeId { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
        public DateTime? ConsumedUtcDateTime { get; set; }
    }
}
