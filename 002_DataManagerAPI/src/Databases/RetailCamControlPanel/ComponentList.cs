namespace DataManagerAPI.Databases.RetailCamControlPanel {
    /// <summary>
    /// A component of the production line's stock (ProductionDevice holds its repository; no caller reads a column yet).
    /// </summary>
    public partial class ComponentList {
        public long Id { get; set; }
    }
}
