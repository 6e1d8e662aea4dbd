/*
 * Global keyword setting with its current value and its default value.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesGeneral
    {
        public string Keyword { get; set; }
        public string Val { get; set; }
        public string DefaultVal { get; set; }
    }
}
