/*
 * Holds an integer Id with Description and Destdial strings.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Miscdests
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string Destdial { get; set; }
    }
}
