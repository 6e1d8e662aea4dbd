using System;

namespace FensaTix.Database.Billing
{
    /// <summary>
    /// A billing summary of an account over a period: the total of its usage details, under a reference name.
    /// </summary>
    public partial class BillingSummaries
    {
        public long Id { get; set; }
        public string BillingAccountId { get; set; }
        public string ReferenceName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string IsActual { get; set; }
        public double TotalAmount { get; set; }
        public string Currency { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
    }
}
