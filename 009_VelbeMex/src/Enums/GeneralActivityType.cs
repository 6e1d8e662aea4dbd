/*
 * Activity kinds: creation, deletion, update, or a custom action, valued 1 to 4.
 */
namespace VelbeMex.Enums
{
    public enum GeneralActivityType
    {
        Creation = 1,
        Deletion = 2,
        Update = 3,
        CustomAction = 4,
    }
}
