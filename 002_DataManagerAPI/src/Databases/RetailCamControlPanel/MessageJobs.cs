namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    /// <summary>
    /// A message sent (or to be sent again) through a message gateway: the request as JSON, the gateway's last answer
    /// and how many times it was sent. Status is 1 when the last send succeeded, 2 when it failed.
    /// </summary>
    public partial class MessageJobs {
        public Guid Id { get; set; }
        public int MessageType { get; set; }
        public string Request { get; set; }
        public int Status { get; set; }
        public string Response { get; set; }
        public string ErrorMessage { get; set; }
        public int AttemptCount { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
        public Nullable<DateTime> SentUtcDateTime { get; set; }
    }
}
