/*
 * Pairs an int Id with a string Description, with no logic.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class TimegroupsGroups
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
