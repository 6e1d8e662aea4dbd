namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaGroupTypeView {
        public long AreaGroupTypeId { get; set; }
        public long CompanyId { get; set; }
    }
}
