namespace VelbeMex.Enums
{
    /// <summary>
    /// What a user comment's detail is: none, a date range (DateCommentDetails) or a linked record
    /// (EntityCommentDetails). The numbers are stored in UserComments.Type.
    /// </summary>
    public enum UserCommentType
    {
        General = 0,
        Date = 1,
        Entity = 2,
    }
}
