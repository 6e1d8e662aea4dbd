/*
 * A notification text with an optional time, keyed on a Guid Id; NotificationUserLinks point at
 * it.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class NotificationMessages {
        public System.Guid Id { get; set; }
        public string MessageContent { get; set; }
        public Nullable<System.DateTime> NotificationDateTime { get; set; }
    }
}
