namespace VelbeMex.ViewModel
{
    /// <summary>
    /// A staff member of a company; Id 0 on an upsert names the staff member by CompanyId and EmployeeId.
    /// </summary>
    public class StaffVM
    {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmployeeId { get; set; }
    }
}
