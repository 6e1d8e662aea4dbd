/*
 * Holds a Keyword and Data string with two bool columns, Seq and Type, that default to false.
 */
using System;
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class Iaxsettings
    {
        public string Keyword { get; set; }
        /// <summary>
        /// Seq and Type are plain bool, not bool?, so they can never be null.
        /// </summary>
        public bool Seq { get; set; }
        public bool Type { get; set; }
        public string Data { get; set; }
    }
}
