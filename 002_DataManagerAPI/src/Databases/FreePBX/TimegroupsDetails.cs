/*
 * Holds an int Id, an int Timegroupid and a string Time.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class TimegroupsDetails
    {
        public int Id { get; set; }
        public int Timegroupid { get; set; }
        public string Time { get; set; }
    }
}
