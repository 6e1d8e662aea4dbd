/*
 * Kinds of logged activity, valued 1 to 4 from Create to Failed.
 */
namespace VelbeMex.Enums.LogModule
{
    public enum ActivityType
    {
        Create = 1,
        Update,
        Delete,
        Failed
    }
}
