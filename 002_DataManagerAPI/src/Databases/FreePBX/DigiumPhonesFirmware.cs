/*
 * Firmware file entry holding a unique id, a file name, a phone model and a package id, all as
 * strings.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class DigiumPhonesFirmware
    {
        public string UniqueId { get; set; }
        public string FileName { get; set; }
        public string PhoneModel { get; set; }
        public string PackageId { get; set; }
    }
}
