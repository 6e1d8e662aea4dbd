using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// What to tally: the day (the previous UTC day when none) and the branches, or the companies whose branches.
    /// </summary>
    public class TallyCountingDataPayload
    {
        public DateTime? Date { get; set; }
        public List<long> CompanyIdList { get; set; }
        public List<long> BranchIdList { get; set; }
    }
}
