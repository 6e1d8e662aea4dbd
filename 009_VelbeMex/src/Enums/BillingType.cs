/*
 * Values 1 to 5 name billing document and transaction kinds, and 6 to 10 continue the same
 * numbering with payment arrangements. Member names mix upper snake case and Pascal case, so a
 * lookup by name must match each spelling exactly.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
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

        // How an account pays (BillingManager.GenerateReferenceName, from the account's PaymentMode).
        [Description("Prepaid")]
        Prepaid = 6,
        [Description("Postpaid")]
        Postpaid = 7,
        [Description("Direct Sales Prepaid")]
        Direct_Sales_Prepaid = 8,
        [Description("Direct Sales Postpaid")]
        Direct_Sales_Postpaid = 9,
        [Description("Trial")]
        Trial = 10,
    }
}
