namespace VelbeMex.ViewModel
{
    /// <summary>
    /// One attachment of SendVerificationEmailVM; no caller reads its members yet.
    /// </summary>
    public class NovuAttachmentVM
    {
    }
}
