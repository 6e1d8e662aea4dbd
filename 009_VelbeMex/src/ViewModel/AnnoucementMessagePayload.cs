/*
 * Announcement for one company; notify and expiry times are nullable, so either may be absent.
 */
using System;

namespace VelbeMex.ViewModel
{
    public class AnnoucementMessagePayload
    {
        public long CompanyId { get; set; }
        public string Message { get; set; }
        public DateTime? NotifyDateTime { get; set; }
        public DateTime? ExpiryDateTime { get; set; }
    }
}
