/*
 * Represents one event record from a device, with upload times, ids and category, and nests a
 * payload of event time, content, email and two flags in MagicMirrorData.
 */
using System;

namespace DataManagerAPI.Models
{
    public class MagicMirrorEventLog
    {
        public DateTime UploadedUTCDateTime { get; set; }
        public Guid DeviceId { get; set; }
        public DateTime UploadedLocalDateTime { get; set; }
        public Guid Id { get; set; }
        public string Category { get; set; }
        public string MediaId { get; set; }
        public string PlaylistId { get; set; }
        public string PlaylistScheduleId { get; set; }
        public DateTime CreatedDataTime { get; set; }
        /// <summary>
        /// Null until assigned, since the class sets no default.
        /// </summary>
        public MagicMirrorData Data { get; set; }
    }

    public class MagicMirrorData
    {
        public DateTime EventTime { get; set; }
        public string Content { get; set; }
        public string Email { get; set; }
        public bool Disclaimer1 { get; set; }
        public bool Disclaimer2 { get; set; }
    }
}
