/*
 * One call-centre record: opportunity, integer type, status and assignee, a remark, and UTC
 * creation and completion times.
 */
using System;

namespace VelbeMex.ViewModel
{
    public class CallCentreVM
    {
        public long Id { get; set; }
        public int OpportunityId { get; set; }
        public int CallType { get; set; }
        public int CallStatus { get; set; }
        /// <summary>
        /// Nullable, so a record can exist without a done date.
        /// </summary>
        public DateTime? UtcCallDoneDate { get; set; }
        public int Assignee { get; set; }
        public string Remark { get; set; }
        public DateTime UtcCreatedDateTime { get; set; }
    }
}
