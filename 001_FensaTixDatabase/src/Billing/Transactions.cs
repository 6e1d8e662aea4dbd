using System;

namespace FensaTix.Database.Billing
{
    /// <summary>
    /// A debit or credit on a billing account, with the balance it left.
    /// </summary>
    public partial class Transactions
    {
        public long Id { get; set; }
        public string BillingAccountId { get; set; }
        public int TransactionType { get; set; }
        public double Amount { get; set; }
        public string Description { get; set; }
        public string Reference { get; set; }
        public double Balance { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
    }
}
