/*
 * Support ticket stage log record with Guid ticket and stage ids, category ids and a reason; its
 * Detail hides the inherited Detail.
 */
using VelbeMex.Enums;
using System;

namespace VelbeMex.ViewModel
{
    public class SupportStageVM : LogBaseVM
    {
        public Guid SupportTicketID { get; set; }
        public long MainCategoryID { get; set; }
        public long SubCategoryID { get; set; }
        public Guid StageID { get; set; }

        public string Reason { get; set; }
        public string Detail { get; set; }
        public string Version { get; set; }
    }
}
