/*
 * Tag history log record; its Guid Id hides the inherited long Id.
 */
using VelbeMex.Enums;
using System;

namespace VelbeMex.ViewModel
{
    public class TagHistoryLogVM : LogBaseVM
    {
        public Guid Id { get; set; }
        public int ActionType { get; set; }
        public long EntityId { get; set; }
        public long TagId { get; set; }
    }
}
