/*
 * Tag kinds without explicit values, so the first member is 0 and the second is 1.
 */
namespace VelbeMex.Enums.TagModule
{
    public enum TagType
    {
        Tag,
        Odoo
    }
}
