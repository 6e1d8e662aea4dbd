/*
 * File storage drivers. S3 at 1 is the only member.
 */
namespace VelbeMex.Enums.FileModule
{ 
    public enum FileDriver
    {
        S3 = 1,
    }
}
