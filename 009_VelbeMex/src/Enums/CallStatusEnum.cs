/*
 * Call states valued 1 and 3 to 7, and no member has 2. DoneSuccess and DoneFailure display as
 * "Done" and "GivenUp", not as their names.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum CallStatusEnum
    {
        [Description("New")]
        New = 1,

        [Description("Done")]
        DoneSuccess = 3,

        [Description("GivenUp")]
        DoneFailure = 4,

        [Description("No need to call")]
        NoNeedToCall = 5,

        [Description("No answer")]
        NoAnswer = 6,

        [Description("Overdue")]
        Overdue = 7,
    }
}
