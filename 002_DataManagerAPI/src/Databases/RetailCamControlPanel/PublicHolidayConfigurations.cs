/*
 * A public holiday date of a company; PublicHolidayLinks attach it to a company or a site group.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class PublicHolidayConfigurations {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public System.DateTime PublicHolidayDateTime { get; set; }
    }
}
