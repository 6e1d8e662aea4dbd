/*
 * Describes a stored file through integer codes for reference, entity, driver and status, the
 * entity's string id, the original name and path, and an untyped Detail object.
 */
namespace VelbeMex.ViewModel.FileModule
{
    public class FileVM
    {
        public int ReferenceType { get; set; }
        public int EntityType { get; set; }
        public string EntityId { get; set; }
        public string OriginalFileName { get; set; }
        public string FilePath { get; set; }
        public int DriverType { get; set; }
        public int Status { get; set; }
        public object Detail { get; set; }
    }
}
