/*
 * Kinds of entity, valued 1 to 12 and 31 to 48, each with a display text from
 * DescriptionAttribute. Values 13 to 30 name no member, so casting one of them gives an unnamed
 * value.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum EntityType
    {
        /// <summary>
        /// Camera displays as "Counter", so a lookup by Description text and a lookup by member
        /// name give different strings for the same value 1.
        /// </summary>
        [Description("Counter")]
        Camera = 1,

        [Description("Branch")]
        Branch = 2,

        [Description("Area")]
        Area = 3,

        [Description("Company")]
        Company = 4,

        [Description("Magic Mirror")]
        MagicMirrorDevice = 5,

        [Description("Product")]
        Product = 6,

        [Description("Product Category")]
        ProductCategory = 7,

        [Description("Marketing Campaign")]
        MarketingCampaign = 8,

        /// <summary>
        /// WidgetUpperLimit is 9 but WidgetLowerLimit is 12, so the two limits are not adjacent
        /// values.
        /// </summary>
        [Description("Widget Upper Limit")]
        WidgetUpperLimit = 9,

        [Description("Site Group")]
        SiteGroup = 10,

        [Description("Area Group")]
        AreaGroup = 11,

        [Description("Widget Lower Limit")]
        WidgetLowerLimit = 12,

        #region Rule, Incident, Bus, Event
        /// <summary>
        /// This region starts at 31, after the gap that follows WidgetLowerLimit (12). The members
        /// after the region continue from 44.
        /// </summary>
        [Description("Rule")]
        Rule = 31,

        [Description("Incident")]
        Incident = 32,

        [Description("Bus")]
        Bus = 33,

        [Description("Bus Trip")]
        BusTrip = 34,

        [Description("Bus Station")]
        BusStation = 35,

        [Description("Bus-Bus Trip Link")]
        BusBusTripLink = 36,

        [Description("Bus Trip-Bus Station Link")]
        BusTripStationLink = 37,

        [Description("Bus Route")]
        BusRoute = 38,

        [Description("Bus Ticket Sales Data")]
        BusTicketSalesData = 39,

        [Description("Event")]
        Event = 40,

        /// <summary>
        /// The texts EventType, ContactGroup and ResellerCompany have no spaces, unlike the other
        /// multiword texts.
        /// </summary>
        [Description("EventType")]
        EventType = 41,

        [Description("ContactGroup")]
        ContactGroup = 42,

        [Description("ResellerCompany")]
        ResellerCompany = 43,
        #endregion Rule, Incident, Bus, Event

        [Description("Financial")]
        Financial = 44,

        [Description("Project Management Details")]
        ProjectManagementDetails = 45,

        [Description("Billing Account")]
        BillingAccount = 46,

        [Description("Billing Summary")]
        BillingSummary = 47,

        [Description("Statement")]
        Statement = 48,
    }
}
