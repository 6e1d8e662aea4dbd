/*
 * Where a login came from: mobile (1) or web (2).
 */
namespace VelbeMex.Enums
{
    public enum LoginSource
    {
        Mobile = 1,
        Web = 2,
    }
}
