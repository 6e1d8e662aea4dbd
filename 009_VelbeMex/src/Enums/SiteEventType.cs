/*
 * Site event kinds valued 1 to 7. ConfigurationRequestType names several of these under other
 * numbers, such as SiteHighDiscrepancyEvent at 13.
 */
namespace VelbeMex.Enums
{
    public enum SiteEventType
    {
        TillPredictionValueIncreased = 1,
        TillPredictionValueDecreased = 2,
        SiteHighDiscrepancy = 3,
        DataAvailableBeforeSiteFirstTune = 4,
        Alert = 5,
        DataPatching = 6,
        DataAvailableDuringPublicHoliday = 7,
    }
}
