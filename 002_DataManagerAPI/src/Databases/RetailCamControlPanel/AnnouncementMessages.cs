/*
 * Message text tied to one company by CompanyId, with its own long key Id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class AnnouncementMessages {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string Message { get; set; }
    }
}
