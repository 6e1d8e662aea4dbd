/*
 * Predicted (1) or actual (2) usage. TransactionDescriptionType numbers these two the other way
 * round, with actual usage at 1.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum EstimatedEnum
    {
        [Description("Predicted Device Usage")]
        ESTIMATED = 1,

        [Description("Actual Device Usage")]
        ACTUAL = 2,
    }
}
