/*
 * Lists visitation purposes in two groups, one GuestCheckIn and a list of VisitorCheckIn, both
 * holding the same id and text pair.
 */
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    public class VirtualReceptionVisitationPurposeViewModel
    {
        public GuestCheckIn GuestCheckIn { get; set; }
        public List<VisitorCheckIn> VisitorCheckIn { get; set; }
    }
    public class GuestCheckIn
    {
        public long VisitationPurposeId { get; set; }
        public string VisitationPurpose { get; set; }
    }
    public class VisitorCheckIn
    {
        public long VisitationPurposeId { get; set; }
        public string VisitationPurpose { get; set; }
    }
}
