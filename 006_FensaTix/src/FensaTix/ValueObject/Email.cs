using System.Collections.Generic;
using System.Net.Mail;

namespace FensaTix.ValueObject
{
    /// <summary>
    /// One mail to send: its server (the system's when null), HTML body, subject, recipients and attachments (local
    /// paths or http addresses, fetched before sending).
    /// </summary>
    public class Email
    {
        public MailServer mailServer { get; set; }
        public string MessageContent { get; set; }
        public string Subject { get; set; }
        public List<string> RecipientEmailList { get; set; }
        public List<string> Cc { get; set; }
        public List<string> Bcc { get; set; }
        public AlternateView AlternateView { get; set; }
        public List<string> Attachments { get; set; }
    }
}
