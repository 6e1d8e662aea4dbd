/*
 * Holds the kinds of helpdesk incident, of which only one is defined.
 */
namespace VelbeMex.Enums.IncidentModule
{
    public enum HelpdeskIncidentType
    {
        DeviceSuspectedOffline = 1
    }
}
