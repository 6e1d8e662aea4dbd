/*
 * Source drivers. SFTP at 2 is the only member, and 1 names nothing.
 */
namespace VelbeMex.Enums
{
    public enum SourceDriverType
    {
        SFTP = 2,
    }
}
