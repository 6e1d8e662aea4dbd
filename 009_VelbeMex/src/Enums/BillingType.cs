using System.ComponentModel;

namespace VelbeMex.Enums
{
    /// <summary>
    /// Display text comes from Description, not from the upper-case member names.
    /// </summary>
    public enum BillingType
    {
        [Description("Billing Summary")]
        BILLING_SUMMARY = 1,

        [Description("Statement")]
        STATEMENT = 2,

        [Description("Transaction")]
        TRANSACTION = 3,

        [Description("Payment")]
        PAYMENT = 4,

        [Description("Credit Purchase")]
        CREDIT_PURCHASE = 5,
    }
}
