/*
 * Price of a support service plan for one product type, stored as a decimal.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class ProductSupportServicePrices {
        public long Id { get; set; }
        public long ServicePlanId { get; set; }
        public int ProductType { get; set; }
        public decimal Price { get; set; }
    }
}
