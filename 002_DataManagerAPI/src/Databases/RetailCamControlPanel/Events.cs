/*
 * A named event spanning StartDate to EndDate; nothing here keeps the two in order.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;

    public partial class Events {
        public long Id { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
