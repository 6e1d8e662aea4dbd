/*
 * Holds one entry with an integer Id, a nullable EId, and five string columns.
 */
using System;
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class DirectoryEntries
    {
        public int Id { get; set; }
        /// <summary>
        /// EId is int?, so a missing value stays null rather than becoming 0.
        /// </summary>
        public int? EId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string ForeignId { get; set; }
        public string Audio { get; set; }
        public string Dial { get; set; }
    }
}
