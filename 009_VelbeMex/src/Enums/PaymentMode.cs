/*
 * Prepaid (1) or postpaid (2) payment, with display texts. BillingType numbers these same two as 6
 * and 7.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum PaymentMode
    {
        [Description("Prepaid")]
        PREPAID = 1,

        [Description("Postpaid")]
        POSTPAID = 2,
    }
}
