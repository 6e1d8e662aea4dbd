using System;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// The hours of one shift at a site or area; GranularityType selects which kind GranularityId names.
    /// </summary>
    public class ShiftPreferenceVM
    {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public int GranularityType { get; set; }
        public string GranularityId { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string ShiftID { get; set; }
    }
}
