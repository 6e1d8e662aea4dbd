/*
 * Names the stages a helpdesk incident passes through, from Pending to the closed outcomes, each
 * with a Description label for display.
 */
using System.ComponentModel;

namespace VelbeMex.Enums.IncidentModule
{
    public enum HelpdeskIncidentStatus
    {
        [Description("Pending")] Pending = 1,
        [Description("Raised Ticket")] RaisedTicket = 2,
        [Description("Passed To Device Team, Suspected Device Issue")] PassedToDeviceTeam = 3,
        /// <summary>
        /// Values 4 to 6 are the closed states.
        /// </summary>
        [Description("Closed - No Response from Customer")] ClosedNoResponseFromCustomer = 4,
        [Description("Closed - Communicated To Customer")] ClosedCommunicatedToCustomer = 5,
        [Description("Closed - Issue Solved")] ClosedIssueSolved = 6
    }
}
