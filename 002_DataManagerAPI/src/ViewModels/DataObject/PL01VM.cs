/*
 * Adds a timestamp and an int PL01 reading to the PL01 base type.
 */
using System;

namespace DataManagerAPI.ViewModels.DataObject
{
    public class PL01VM : DataManagerAPI.DataObject.PL01
    {
        public DateTime DateTime { get; set; }
        public int PL01 { get; set; }
    }
}
