/*
 * Scope levels valued 1 to 5, from System through Company, Site and Area to Device.
 */
namespace VelbeMex.Enums
{
    public enum GranularityTypeEnum
    {
        System = 1,
        Company = 2,
        Site = 3,
        Area = 4,
        Device = 5,
    }
}
