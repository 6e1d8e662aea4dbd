/*
 * Debit (1) or credit (2) direction of a transaction, with display texts.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum TransactionType
    {
        [Description("Debit")]
        DEBIT = 1,

        [Description("Credit")]
        CREDIT = 2,
    }
}
