/*
 * A row carrying a CompanyCode, keyed on Id by EF Core convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class FfvideoSchedules {
        public long Id { get; set; }
        public string CompanyCode { get; set; }
    }
}
