/*
 * Holds stock figures for one product id; the nullable fields stay null unless assigned.
 */
using System;

namespace Service.ViewModel
{
    public class StockDetailVM
    {
        public long OdooProductId { get; set; }
		public DateTime? IncomingShipmentDate { get; set; }
		public int? IncomingQuantity { get; set; }
		public int? TargetStockLevel { get; set; }
    }
}
