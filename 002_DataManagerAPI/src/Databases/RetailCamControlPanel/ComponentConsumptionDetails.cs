namespace DataManagerAPI.Databases.RetailCamControlPanel {
    /// <summary>
    /// A component consumed in building a device (ProductionDevice holds its repository; no caller reads a column yet).
    /// </summary>
    public partial class ComponentConsumptionDetails {
        public long Id { get; set; }
    }
}
