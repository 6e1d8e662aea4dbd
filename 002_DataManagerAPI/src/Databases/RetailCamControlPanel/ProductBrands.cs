/*
 * A brand row of a company, keyed on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ProductBrands {
        public long Id { get; set; }
        public long CompanyId { get; set; }
    }
}
