namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class EslactionLogs {
        public long Id { get; set; }
    }
}
