/*
 * Holds a device's workspace entry (assignee, priority, status, follow-up and update times) and an
 * internal note, both keyed by DeviceSerial. The nullable dates stay null when unset, and Priority
 * and Status are plain int codes.
 */
using System;

namespace DataManagerAPI.ViewModels
{
    public class DeviceInternalWorkspaceVM
    {
        public long ID { get; set; }
        public string DeviceSerial { get; set; }
        public long AssigneeOdooID { get; set; }
        public int Priority { get; set; }
        public int Status { get; set; }
        public DateTime? FollowUpDate { get; set; }
        public DateTime? UpdatedDateTime { get; set; }
    }

    public class DeviceInternalWorkspaceInternalNoteVM {
        public long ID { get; set; }
        public string DeviceSerial { get; set; }
        public string InternalNoteContent { get; set; }
        public long UserID { get; set; }
        public DateTime? CreatedDateTime { get; set; }
    }
}
