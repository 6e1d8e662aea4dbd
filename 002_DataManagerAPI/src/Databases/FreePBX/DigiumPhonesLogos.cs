/*
 * Logo with an integer Id, a name and a Model string.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesLogos
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
    }
}
