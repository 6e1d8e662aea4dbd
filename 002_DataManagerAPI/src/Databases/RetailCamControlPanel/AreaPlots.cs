/*
 * Places an area on a floor plan by FloorplanId and AreaId, with PlotType as an integer code;
 * DevicePlots does the same for devices.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaPlots {
        public long Id { get; set; }
        public long FloorplanId { get; set; }
        public long AreaId { get; set; }
        public int PlotType { get; set; }
    }
}
