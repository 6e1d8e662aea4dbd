/*
 * Service request kinds: installation support (1) or reverification (2).
 */
namespace VelbeMex.Enums
{
    public enum ServiceRequestType
    {
        InstallationSupport = 1,
        Reverification = 2,
    }
}
