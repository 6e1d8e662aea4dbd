/*
 * Meeting categories valued 0 to 8. None is 0, the default, and its Description text is empty. The
 * other members display their own names, with a space between two words, so SitIn shows as "Sit
 * In".
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum MeetingCategory
    {
        [Description("")]
        None = 0,

        [Description("Sales")]
        Sales = 1,

        [Description("Project")]
        Project = 2,

        [Description("CRM")]
        CRM = 3,

        [Description("Support")]
        Support = 4,

        [Description("Internal Meeting")]
        InternalMeeting = 5,
        
        [Description("Interview")]
        Interview = 6,
        
        [Description("Others")]
        Others = 7,
        
        [Description("Sit In")]
        SitIn = 8,
    }
}
