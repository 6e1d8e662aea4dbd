/*
 * Contact group roles valued 1 to 6, with Others set apart at 88.
 */
namespace VelbeMex.Enums.ContactModule
{
    public enum ContactGroupType
    {
        Admin = 1,
        Technical = 2,
        Data = 3,
        Commercial = 4,
        Sales = 5,
        Operations = 6,
        Others = 88,
    }
}
