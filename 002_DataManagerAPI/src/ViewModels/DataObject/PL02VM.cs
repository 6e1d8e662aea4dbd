/*
 * Extends the PL02 base type with a timestamp and four text fields: Source, Destination, Type and
 * Status.
 */
using System;

namespace DataManagerAPI.ViewModels.DataObject
{
    public class PL02VM : DataManagerAPI.DataObject.PL02
    {
        public DateTime DateTime { get; set; }
        public string Source { get; set; }
        public string Destination { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
    }
}
