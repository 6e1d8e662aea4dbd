/*
 * Flat output row for one component activity entry, with every field already text except Grade, a
 * single char that defaults to '\0' when unset.
 */
using System;

namespace DataManagerAPI.ViewModels.DataObject
{
    public class ActivityLogOutputVM
    {
        public string ComponentSerial { get; set; }
        public string Component { get; set; }
        public string DateTime { get; set; }
        public string Activity { get; set; }
        public string Descriptions { get; set; }
        public string Warehouse { get; set; }
        public char Grade { get; set; }
        public string UpdatedBy { get; set; }
    }
}
