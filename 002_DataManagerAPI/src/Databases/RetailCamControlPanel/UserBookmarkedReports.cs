/*
 * Links one user to one bookmarked report, holding both foreign keys alongside the Users and
 * CustomReports navigation properties.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class UserBookmarkedReports {
        public long Id { get; set; }
        public long UserId { get; set; }
        public long ReportId { get; set; }
    
        public virtual CustomReports Report { get; set; }
        public virtual Users User { get; set; }
    }
}
