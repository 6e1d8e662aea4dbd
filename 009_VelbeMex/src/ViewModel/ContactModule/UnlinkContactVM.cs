/*
 * Identifies a contact to unlink by id and type, with a name.
 */
namespace VelbeMex.ViewModel.ContactModule
{
    public class UnlinkContactVM
    {
        public long ContactId { get; set; }
        public long ContactType { get; set; }
        public string Name { get; set; }
    }
}
