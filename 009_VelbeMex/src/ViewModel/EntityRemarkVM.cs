namespace VelbeMex.ViewModel
{
    /// <summary>
    /// A remark on an entity of a type (e.g. "Device") and id.
    /// </summary>
    public class EntityRemarkVM
    {
        public string EntityType { get; set; }
        public string EntityTypeId { get; set; }
        public string Remark { get; set; }
        public string RemarkType { get; set; }
        public long? UserId { get; set; }
        public string UserType { get; set; }
        public bool? IsInternal { get; set; }
    }
}
