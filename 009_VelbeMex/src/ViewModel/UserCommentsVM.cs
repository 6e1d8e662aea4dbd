namespace VelbeMex.ViewModel
{
    /// <summary>
    /// A user comment as the caller sends it; Detail is the typed detail of its Type (UserCommentType).
    /// </summary>
    public class UserCommentsVM
    {
        public long Id { get; set; }
        public int Type { get; set; }
        public long CompanyId { get; set; }
        public long UserId { get; set; }
        public string Comment { get; set; }
        public object Detail { get; set; }
    }
}
