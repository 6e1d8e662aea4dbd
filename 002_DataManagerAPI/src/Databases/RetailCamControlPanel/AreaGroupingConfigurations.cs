/*
 * Parent-child link between two areas: ParentAreaId groups the area named by ChildAreaId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AreaGroupingConfigurations {
        public long Id { get; set; }
        public long ParentAreaId { get; set; }
        public long ChildAreaId { get; set; }
    }
}
