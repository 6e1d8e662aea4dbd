namespace FensaTix.TORTELIOEnum
{
    /// <summary>
    /// Whether a mail server is spoken to over SSL (STARTTLS): No, or Auto (SSL first, then plain when the server
    /// refuses it).
    /// </summary>
    public enum SSLType
    {
        No = 0,
        Auto = 1,
    }
}
