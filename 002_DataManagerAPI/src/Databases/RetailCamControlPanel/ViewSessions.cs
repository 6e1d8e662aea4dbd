/*
 * Holds one session key with an address, login details, an optional channel and an optional
 * numeric timestamp; it has no Id property, only the string SessionKey.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class ViewSessions {
        public string SessionKey { get; set; }
        public string Ip { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public Nullable<int> Channel { get; set; }
        public Nullable<long> Timestamp { get; set; }
        public string CentreLogin { get; set; }
    }
}
