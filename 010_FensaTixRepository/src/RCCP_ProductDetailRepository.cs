using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The products (ProductDetails) of the control panel, by their manufacturing product code.
    /// </summary>
    public class RCCP_ProductDetailRepository : Repository<RetailCamControlPanelContext, ProductDetails>
    {
        /// <summary>
        /// The product with this manufacturing product code, or null.
        /// </summary>
        public ProductDetails GetOneByManufacturingProductCode(string manufacturingProductCode)
        {
            return GetOne(w => w.ManufacturingProductCode == manufacturingProductCode);
        }
    }
}
