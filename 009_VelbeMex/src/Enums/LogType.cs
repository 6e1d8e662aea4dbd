/*
 * Log record kinds valued 1 to 33 with no gaps. They name the sources whose records are logged,
 * such as configuration requests and device, site, area and staff events. Several share a name
 * with another enum in this namespace, for example DeviceEvent (8) with DeviceEventType and
 * SiteActivity (9) with SiteActivityType. Those enums number their own members separately.
 */
namespace VelbeMex.Enums
{
    public enum LogType
    {
        ConfigurationRequest = 1,
        DeviceAction = 2,
        SiteEvent = 3,
        TagModuleActivity = 4,
        AreaEvent = 5,
        StaffEvent = 6,
        ServiceMonitoringEvent = 7,
        DeviceEvent = 8,
        SiteActivity = 9,
        UserActivity = 10,
        DeviceActivity = 11,
        DataPatchingActivity = 12,
        Message = 13,
        ImportExportHistory = 14,
        ProjectHealthCheckDetail = 15,
        TagHistory = 16,
        SupportStage = 17,
        OdooRestoration = 18,
        PlannerScheduleHistory = 19,
        CallCentre = 20,
        PaymentActivity = 21,
        CreditActivity = 22,
        SubscriptionActivity = 23,
        Task = 24,
        ReportSchedulerActivity = 25,
        UserLoginActivity = 26,
        BusActivity = 27,
        Incident = 28,
        DeviceParamUpdateActivity = 29,
        EventActivityLog = 30,
        DevicePathmapUpdateActivity = 31,
        BillingActivity = 32,
        WashroomTaskActivityLog = 33,
    }
}
