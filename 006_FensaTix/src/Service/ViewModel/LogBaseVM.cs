/*
 * Base log entry. CreatedUtcDateTime is a public field that defaults to the UTC time at
 * construction.
 */
using System;

namespace Service.ViewModel
{
    public class LogBaseVM
    {
        public long Id { get; set; }
        public string Detail { get; set; }
        public string Status { get; set; }
        public DateTime CreatedUtcDateTime = DateTime.UtcNow;
    }
}
