/*
 * A remark type, named by Guid, belonging to one workspace.
 */
namespace FensaTix.Database.Remark
{
    public partial class DeviceRemarkType
    {
        public string Guid { get; set; }
        public string WorkspaceId { get; set; }
    }
}
