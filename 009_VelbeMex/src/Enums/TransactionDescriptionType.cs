/*
 * Labels for transaction lines valued 1 to 7, each with its display text. The two top-up members
 * differ only by the payment-reversal suffix, and the two transfer members only by tense. Picking
 * one by text therefore needs the full string.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{ 
    public enum TransactionDescriptionType
    {
        [Description("Actual Device Usage")]
        ActualDeviceUsage = 1,

        [Description("Predicted Device Usage")]
        PredictedDeviceUsage = 2,

        [Description("Credit Note")]
        CreditNote = 3,

        [Description("Billing Account Top Up")]
        BillingAccountTopUp = 4,

        [Description("Billing Account Top Up (Payment Reversal)")]
        BillingAccountTopUp_RevertPayment = 5,

        [Description("Transfer Transaction")]
        TransferTransaction = 6,

        [Description("Transferred Transaction")]
        TransferredTransaction = 7,
    }
}
