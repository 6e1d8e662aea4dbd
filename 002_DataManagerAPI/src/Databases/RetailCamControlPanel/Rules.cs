namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class Rules {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public bool IsActive { get; set; }
        public string Params { get; set; }
    }
}
