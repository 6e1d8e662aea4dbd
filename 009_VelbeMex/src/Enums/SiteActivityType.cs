/*
 * Site activity kinds valued 1 to 4. Config updates are split into basic info and operating hours.
 */
namespace VelbeMex.Enums
{
    public enum SiteActivityType
    {
        SiteCreation = 1,
        SiteDeletion = 2,
        SiteConfigUpdate_BasicInfo = 3,
        SiteConfigUpdate_OperatingHour = 4,
    }
}
