using System;

namespace FensaTix.Database.Billing
{
    /// <summary>
    /// A billing account: the entity it bills (EntityType, EntityId) on a server, with its balance.
    /// </summary>
    public partial class BillingAccounts
    {
        public string Id { get; set; }
        public int EntityType { get; set; }
        public string EntityId { get; set; }
        public string ServerGuid { get; set; }
        public double AccountBalance { get; set; }
        public DateTime? LastStatementDate { get; set; }
    }
}
