/*
 * Flat record of one logged device event: its time and name, the warehouse, partner, picking and
 * serial involved, and flags for device state, ready stock and BB test outcome.
 */
using System;

namespace Service.ViewModel
{
    public class ActionLogViewModel
    {
        public DateTime EventDateTime { get; set; }        
        public string Event { get; set; }
        public string Warehouse { get; set; }
        public long PartnerId { get; set; }
        public string PickingNo { get; set; }
        public string Serial { get; set; }
        public string ManufacturingCode { get; set; }
        public bool DeviceIsDead { get; set; }
        public int EventTypeId { get; set; }
        public bool ReadyStock { get; set; }
        public bool IsBBTestLog { get; set; }
        public bool BBTestSuccess { get; set; }
    }
}
