/*
 * Describes one entry by five strings (Type, Module, Language, Format and Filename), with no
 * numeric key and no logic.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class SoundlangPrompts
    {
        public string Type { get; set; }
        public string Module { get; set; }
        public string Language { get; set; }
        public string Format { get; set; }
        public string Filename { get; set; }
    }
}
