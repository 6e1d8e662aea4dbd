/*
 * Holds one camera event as plain settable properties: ids, camera serial, and its start, end and
 * upload times.
 */
using System;

namespace DataManagerAPI.Models
{
    public class CameraEventLog
    {
        public DateTime EventStartUTCTime { get; set; }
        public DateTime EventEndUTCTime { get; set; }
        public DateTime EventStartLocalTime { get; set; }
        public DateTime EventEndLocalTime { get; set; }
        public int MetricId { get; set; }
        public int RoiId { get; set; }
        public string CameraSerial { get; set; }
        public int PeopleId { get; set; }
        public DateTime UploadedLocalDateTime { get; set; }
        public DateTime UploadedUTCDateTime { get; set; }
        /// <summary>
        /// A long form of the start and end times, set on its own; nothing here keeps it in step
        /// with the DateTime pairs.
        /// </summary>
        public long EventStartTime { get; set; }
        public long EventEndTime { get; set; }
        public int PeopleTypeID { get; set; }
    }
}
