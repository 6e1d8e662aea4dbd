/*
 * Broad file categories valued 1 to 10, with Others as the last value.
 */
namespace VelbeMex.Enums.FileModule
{
    public enum FileType
    {
        Image = 1,
        Video = 2,
        Audio = 3,
        Text = 4,
        System = 5,
        CompressedData = 6,
        Executable = 7,
        Web = 8,
        Email = 9,
        Others = 10,
    }
}
