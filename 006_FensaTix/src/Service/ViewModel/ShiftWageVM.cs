/*
 * Holds a float wage for a company, shift and granularity, with no behaviour.
 */
namespace Service.ViewModel
{
    public class ShiftWageVM
    {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        /// <summary>
        /// An int code, read together with GranularityID below.
        /// </summary>
        public int GranularityType { get; set; }
        public string GranularityID { get; set; }
        public int SolutionId { get; set; }
        public float Wage { get; set; }
        public int WageType { get; set; }
        public string ShiftID { get; set; }
    }
}
