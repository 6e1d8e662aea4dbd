/*
 * Credit activity log entry; entity type is a long, entity id a string.
 */
namespace VelbeMex.ViewModel
{
    public class CreditActivityVM : LogBaseVM
    {
        public string EntityTypeId { get; set; }
        public long EntityType { get; set; }
        public string Message { get; set; }
    }
}
