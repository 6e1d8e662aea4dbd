/*
 * Pairs an int Id with a string Did, with no logic or checks.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class SmsDids
    {
        public int Id { get; set; }
        public string Did { get; set; }
    }
}
