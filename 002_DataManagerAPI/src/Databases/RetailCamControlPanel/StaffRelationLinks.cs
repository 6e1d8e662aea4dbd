namespace DataManagerAPI.Databases.RetailCamControlPanel {
    /// <summary>
    /// Links a staff member (by employee id) to a site or area.
    /// </summary>
    public partial class StaffRelationLinks {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public int GranularityType { get; set; }
        public string GranularityID { get; set; }
        public string StaffEmployeeId { get; set; }
    }
}
