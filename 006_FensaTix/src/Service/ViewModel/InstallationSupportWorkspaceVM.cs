/*
 * One installation-support request: its ids, scheduled time, and assignee id and name. It also
 * carries a remark, free-text notes addressed to different roles, and integer codes for status,
 * issue category and support party.
 */
using System;

namespace Service.ViewModel
{
    public class InstallationSupportWorkspaceVM
    {
        public Guid Id { get; set; }
        public string RequestId { get; set; }
        public DateTime ScheduleDateTime { get; set; }
        public int Status { get; set; }
        public long AssigneeId { get; set; }
        public string AssigneeName { get; set; }
        public int IssueCategory { get; set; }
        public string Remark { get; set; }
        public string NotesForInstallation { get; set; }
        public string NotesForVerification { get; set; }
        public string NotesForProjectManager { get; set; }
        public string NotesForSales { get; set; }
        public int SupportParty { get; set; }
    }
}
