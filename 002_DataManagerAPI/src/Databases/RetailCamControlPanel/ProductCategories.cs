/*
 * A category row of a company, keyed on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ProductCategories {
        public long Id { get; set; }
        public long CompanyId { get; set; }
    }
}
