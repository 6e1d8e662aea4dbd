/*
 * Maps an integer channel to a Did string and a description.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class Dahdichandids
    {
        public int Channel { get; set; }
        public string Description { get; set; }
        public string Did { get; set; }
    }
}
