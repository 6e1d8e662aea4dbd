/*
 * Lists the diagnosis outcomes a helpdesk incident can be given, each with a readable Description
 * label and fixed values 1 to 4.
 */
using System.ComponentModel;

namespace VelbeMex.Enums.IncidentModule
{
    public enum HelpdeskIncidentDiagnostics
    {
        [Description("Device Deallocation Required")] DeviceDeallocationRequired = 1,
        [Description("Informed Customer, No Action Required")] InformedCustomer = 2,
        [Description("Raised Tickets And Confirmed Call-out Is Required")] RaisedTicket = 3,
        [Description("Device Faulty - Raised RMA")] DeviceFaulty = 4
    }
}
