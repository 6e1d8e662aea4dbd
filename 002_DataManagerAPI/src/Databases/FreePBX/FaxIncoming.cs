/*
 * Holds Cidnum and Extension strings with detection, destination and email text, plus a nullable
 * Ring count.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class FaxIncoming
    {
        public string Cidnum { get; set; }
        public string Extension { get; set; }
        public string Detection { get; set; }
        /// <summary>
        /// Detectionwait is a string here, not a number.
        /// </summary>
        public string Detectionwait { get; set; }
        public string Destination { get; set; }
        public string LegacyEmail { get; set; }
        /// <summary>
        /// Ring is int?, so a missing value stays null instead of 0.
        /// </summary>
        public int? Ring { get; set; }
    }
}
