using System;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// A notification that a device sends when a threshold is breached: the message to store and what breached.
    /// </summary>
    public class NotificationModuleViewModel
    {
        public string MessageContent { get; set; }
        public DateTime? NotificationDateTime { get; set; }
        public string DeviceId { get; set; }
        public string Type { get; set; }
        public string TypeId { get; set; }
        public double BreachValue { get; set; }
    }

    /// <summary>
    /// The action details of a "Threshold Breached" event log.
    /// </summary>
    public class EventLogActionDetails
    {
        public string Type { get; set; }
        public string TypeID { get; set; }
        public double Value { get; set; }
    }
}
