/*
 * A contact's id, full name, email and numeric contact type, with the string id of its related
 * entity.
 */
namespace VelbeMex.ViewModel.ContactModule
{
    public class ContactVM
    {
        public long ContactId { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public long ContactType { get; set; }
        public string EntityTypeId { get; set; }
    }
}
