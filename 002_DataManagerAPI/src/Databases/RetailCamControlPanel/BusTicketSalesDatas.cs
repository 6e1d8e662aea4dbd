/*
 * One ticket sale: the trip and station it belongs to, when it sold, an active flag and an
 * optional CalDate, grouped under BusTicketSalesDateId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class BusTicketSalesDatas {
        public System.Guid Id { get; set; }
        public long BusTicketSalesDateId { get; set; }
        public System.Guid BusTripId { get; set; }
        public System.Guid BusStationId { get; set; }
        public System.DateTime TicketSoldDateTime { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// CalDate is nullable while TicketSoldDateTime is not, so readers must check it first.
        /// </summary>
        public Nullable<System.DateTime> CalDate { get; set; }
    }
}
