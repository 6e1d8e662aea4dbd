/*
 * Ties a user comment to an entity, given by an integer EntityType and a string EntityId.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class EntityCommentDetails {
        public long Id { get; set; }
        public long UserCommentId { get; set; }
        public int EntityType { get; set; }
        public string EntityId { get; set; }
    }
}
