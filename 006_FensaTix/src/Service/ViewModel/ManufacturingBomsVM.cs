/*
 * Describes one bill-of-materials line: product, component, variant, quantity, prefix and
 * refurbishment flag. It also holds two BomListDetails lists, one for component attributes and one
 * for product attributes. Each BomListDetails ties an attribute id, value and title to a product
 * id.
 */
using System.Collections.Generic;

namespace Service.ViewModel
{
    public class ManufacturingBomList
    {
        public long ProductId { get; set; }
        public string ProductName { get; set; }
        public int ComponentType { get; set; }
        public string ComponentName { get; set; }
        public string Variant { get; set; }
        /// <summary>
        /// Float, so fractional quantities can be represented.
        /// </summary>
        public float Quantity { get; set; }
        public string Prefix { get; set; }
        public bool IsRefurbishment { get; set; }
        public List<BomListDetails> Attributes { get; set; }
        public List<BomListDetails> ProductAttributes { get; set; }
    }

    public class BomListDetails
    {
        public long ID { get; set; }           // attibute Id
        public string Name { get; set; }       // attibute value
        public string AttributeTitle { get; set; }       // attibute title
        public long ProductId { get; set; }    // product Id
    }
}
