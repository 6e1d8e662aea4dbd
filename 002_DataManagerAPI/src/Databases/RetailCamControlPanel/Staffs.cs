namespace DataManagerAPI.Databases.RetailCamControlPanel {
    /// <summary>
    /// A staff member of a company, known to the planner by the company's employee id.
    /// </summary>
    public partial class Staffs {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmployeeId { get; set; }
    }
}
