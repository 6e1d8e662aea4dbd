namespace DataManagerAPI.Databases.RetailCamControlPanel {
    /// <summary>
    /// The wage of one shift at a site or area, for one planner solution.
    /// </summary>
    public partial class ShiftWages {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public int GranularityType { get; set; }
        public string GranularityID { get; set; }
        public int SolutionId { get; set; }
        public double Wage { get; set; }
        public int WageType { get; set; }
        public string ShiftID { get; set; }
    }
}
