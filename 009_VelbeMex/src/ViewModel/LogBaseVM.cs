using System;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// Common fields for log entries; many subclasses hide these members with new declarations of
    /// the same name.
    /// </summary>
    public class LogBaseVM
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// The detail of the log in json format string
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// Optional, Readonly stored enumerable string for querying purposes
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Kept in UTC, as the name states.
        /// </summary>
        public DateTime CreatedUtcDateTime { get; set; }
    }
}
