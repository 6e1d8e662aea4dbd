/*
 * Attaches one holiday to a company or a site group: GranularityType says which, and GranularityId
 * holds that company's or group's id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class PublicHolidayLinks {
        public long Id { get; set; }
        public long PublicHolidayId { get; set; }
        /// <summary>
        /// Holds a GranularityEnum value (4 company, 7 site group).
        /// </summary>
        public int GranularityType { get; set; }
        public long GranularityId { get; set; }
        public enum GranularityEnum { Company = 4, SiteGroup = 7 }
    
        /// <summary>
        /// Required navigation for PublicHolidayId; the holiday keeps no list of its links.
        /// </summary>
        public virtual PublicHolidayConfigurations PublicHoliday { get; set; }
    }
}
