namespace Service.ViewModel
{
    /// <summary>
    /// One variant of an Odoo product, with the serial pattern (prefix and lengths) of its units.
    /// </summary>
    public class OdooProductVariantVM
    {
        public long Id { get; set; }
        public string Variant { get; set; }
        public string Prefix { get; set; }
        public int CharacterCount { get; set; }
        public int AfterPrefixCount { get; set; }
        public string ProductVariantName { get; set; }
        public int ProductType { get; set; }
    }
}
