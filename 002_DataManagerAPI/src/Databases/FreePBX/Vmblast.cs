/*
 * Holds a long Grpnum, an int AudioLabel, and the strings Description and Password, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class Vmblast
    {
        public long Grpnum { get; set; }
        public string Description { get; set; }
        public int AudioLabel { get; set; }
        public string Password { get; set; }
    }
}
