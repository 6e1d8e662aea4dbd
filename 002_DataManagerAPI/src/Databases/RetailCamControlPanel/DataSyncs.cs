/*
 * A data change record: data type, value, server, reference key and origin, when it was entered,
 * whether it is synced (IsSync) and when it was last updated.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class DataSyncs {
        public long Id { get; set; }
        public string DataType { get; set; }
        public string Value { get; set; }
        public string ServerGuid { get; set; }
        public string ReferenceKey { get; set; }
        public string ActionFrom { get; set; }
        public System.DateTime EntryDateTime { get; set; }
        public bool IsSync { get; set; }
        /// <summary>
        /// Nullable, so a record that was never updated has no value here.
        /// </summary>
        public Nullable<System.DateTime> UpdatedDateTime { get; set; }
    }
}
