namespace DataManagerAPI.Databases.RetailCamControlPanel {
    /// <summary>
    /// A page of the control panel granted to a company (UserId null) or to a user (CompanyId null).
    /// </summary>
    public partial class PageAccesses {
        public long Id { get; set; }
        public long? CompanyId { get; set; }
        public long? UserId { get; set; }
        public string PageId { get; set; }
    }
}
