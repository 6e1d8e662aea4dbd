/*
 * Holds Iso and Name strings with Conf as a raw byte array.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class IndicationsZonelist
    {
        public string Iso { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Conf is kept as raw bytes, with no parsing done in this class.
        /// </summary>
        public byte[] Conf { get; set; }
    }
}
