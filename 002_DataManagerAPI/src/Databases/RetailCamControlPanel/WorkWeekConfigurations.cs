/*
 * Marks one DayOfWeek value as weekday or not for a company; the int is not bound to
 * System.DayOfWeek, so any integer fits.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class WorkWeekConfigurations {
        public long Id { get; set; }
        public int DayOfWeek { get; set; }
        public bool IsWeekday { get; set; }
        public long CompanyId { get; set; }
    
        public virtual Companies Company { get; set; }
    }
}
