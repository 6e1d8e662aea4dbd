/*
 * Holds one call record as plain settable properties with no behaviour; Id is a non-nullable int
 * that reads 0 until assigned.
 */
namespace DataManagerAPI.Databases.InternalDashboard {
    using System;
    
    public partial class FreePbx {
        public int Id { get; set; }
        public string CallId { get; set; }
        public string Sources { get; set; }
        public string Destination { get; set; }
        public string DestinationChannel { get; set; }
        public string LastApp { get; set; }
        public string Disposition { get; set; }
        /// <summary>
        /// Null here means no duration was stored, unlike a stored 0, so callers must check
        /// HasValue before doing arithmetic on it.
        /// </summary>
        public Nullable<int> Duration { get; set; }
        public string CallerNum { get; set; }
        public string CallerName { get; set; }
        public string UniqueId { get; set; }
        public Nullable<System.DateTime> CallDate { get; set; }
        public string CallType { get; set; }
        public string DestinationName { get; set; }
    }
}
