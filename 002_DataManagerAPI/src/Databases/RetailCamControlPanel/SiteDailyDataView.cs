/*
 * Row record pairing a Day timestamp with a company id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class SiteDailyDataView {
        public System.DateTime Day { get; set; }
        public long CompanyId { get; set; }
    }
}
