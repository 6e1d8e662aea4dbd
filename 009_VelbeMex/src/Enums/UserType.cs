/*
 * User account kinds. IAM is 0, so it is the default value.
 */
namespace VelbeMex.Enums
{ 
    public enum UserType
    {
        IAM = 0,
        RCCP = 1,
        Meta = 2,
        Reseller = 3,
    }
}
