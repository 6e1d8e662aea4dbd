/*
 * Holds an integer IvrId, Selection and Dest strings, and an IvrRet flag.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class IvrEntries
    {
        public int IvrId { get; set; }
        public string Selection { get; set; }
        public string Dest { get; set; }
        /// <summary>
        /// IvrRet is plain bool, so it defaults to false and cannot be null.
        /// </summary>
        public bool IvrRet { get; set; }
    }
}
