namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaGroupTypes {
        public long Id { get; set; }
        public long CompanyId { get; set; }
    }
}
