/*
 * Mcpage record with an integer Id and a name.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesMcpages
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
