/*
 * Lead categories with None at 0, the default, whose Description text is empty. Member names and
 * display texts do not always match.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum LeadCategory
    {
        [Description("")]
        None = 0,

        [Description("Competitor")]
        Competitor = 1,

        [Description("Passed To Jordan")]
        PassedToThomas = 2,

        [Description("Student")]
        Student = 3,
    }
}
