/*
 * A contact group's id, name, integer type and category, and the entity it belongs to. Category
 * starts at 0, the same as the int default.
 */
namespace VelbeMex.ViewModel.ContactModule
{
    public class ContactGroupVM
    {
        public long ContactGroupId { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public int Category { get; set; } = 0;
        public long EntityType { get; set; }
        public string EntityTypeId { get; set; }
    }
}
