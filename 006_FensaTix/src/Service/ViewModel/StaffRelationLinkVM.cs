/*
 * Links one staff employee id to a company and granularity pair; plain settable properties.
 */
namespace Service.ViewModel
{
    public class StaffRelationLinkVM
    {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public int GranularityType { get; set; }
        public string GranularityID { get; set; }
        public string StaffEmployeeId { get; set; }
    }
}
