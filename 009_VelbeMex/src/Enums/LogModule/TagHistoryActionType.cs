/*
 * Whether a tag history entry records tagging (1) or untagging (2).
 */
namespace VelbeMex.Enums.LogModule
{
    public enum TagHistoryActionType
    {
        Tag = 1,
        Untag
    }
}
