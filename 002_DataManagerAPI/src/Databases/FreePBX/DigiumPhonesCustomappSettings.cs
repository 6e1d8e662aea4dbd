/*
 * Keyword/value setting attached to a custom app by its integer Customappid.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesCustomappSettings
    {
        public int Customappid { get; set; }
        public string Keyword { get; set; }
        public string Val { get; set; }
    }
}
