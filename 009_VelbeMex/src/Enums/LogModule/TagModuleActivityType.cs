/*
 * Tag module log actions on tags and entities, valued 1 to 7 in order.
 */
namespace VelbeMex.Enums.LogModule
{
    public enum TagModuleActivityType
    {
        CreateTag = 1,
        UpdateTag,
        DeleteTag,
        CreateEntity,
        DeleteEntity,
        TagEntity,
        UntagEntity
    }
}
