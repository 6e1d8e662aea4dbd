/*
 * Records one logged action on a contact group: the group, when it happened, the message, and who
 * did it. Every id and timestamp is nullable.
 */
using FensaTix.TORTELIOEnum;
using System;

namespace FensaTix.v3.Domain.Objects
{
    public class RecipientGroupActionLogModel
    {
        public long? ContactGroupId { get; set; }
        public string ContactGroupName { get; set; }
        public DateTime? CreatedUtcDateTime { get; set; }
        public string Message { get; set; }
        public long? CreatedByUserId { get; set; }
        public string Username { get; set; }
        public long? EntityType { get; set; }
        public long? EntityTypeId { get; set; }
    }
}
