/*
 * Carries computed billing figures for one account. The amounts are nullable doubles, so an absent
 * figure stays null instead of 0.
 */
using FensaTix.TORTELIOEnum;

namespace FensaTix.v3.Domain.Objects
{
    public class BillingAccountCalculatedDetails
    {
        public string BillingAccountId { get; set; }
        public string ReferenceId { get; set; }
        public double? PaymentDue { get; set; }
        public double? AS04 { get; set; }
        public double? AS05 { get; set; }
    }
}
