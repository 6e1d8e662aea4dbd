/*
 * Log record of an import or export job.
 */
using System;

namespace VelbeMex.ViewModel
{
    public class ImportExportHistoryVM : LogBaseVM
    {
        /// <summary>
        /// Activity type is 1: Import , is 2; Export 
        /// </summary>
        public int ActivityType { get; set; }

        public int DataType { get; set; }
        public long JobId { get; set; }
        /// <summary>
        /// Differs from the inherited CreatedUtcDateTime only in case, so both exist as separate
        /// properties.
        /// </summary>
        public DateTime CreatedUTCDateTime { get; set; }
        public string Status { get; set; } // JobStatus
        public string Detail { get; set; }
        public string Version { get; set; }
    }
}
