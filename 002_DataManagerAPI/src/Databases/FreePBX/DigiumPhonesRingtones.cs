/*
 * Holds an integer Id, Name and Filename strings, and a Builtin flag that may be null.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class DigiumPhonesRingtones
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Being bool?, Builtin has three states: true, false or null, so null is not the same as
        /// false.
        /// </summary>
        public bool? Builtin { get; set; }
        public string Filename { get; set; }
    }
}
