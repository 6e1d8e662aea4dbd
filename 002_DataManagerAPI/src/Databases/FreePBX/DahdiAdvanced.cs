/*
 * Holds a Keyword setting with its current Val, its DefaultVal and a Type string. Additional is a
 * nullable bool.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class DahdiAdvanced
    {
        public string Keyword { get; set; }
        public string Val { get; set; }
        public string DefaultVal { get; set; }
        public string Type { get; set; }
        public bool? Additional { get; set; }
    }
}
