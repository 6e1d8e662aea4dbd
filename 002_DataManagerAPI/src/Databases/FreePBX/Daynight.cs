/*
 * Three strings: Ext, a Dmode value and a destination.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public class Daynight
    {
        public string Ext { get; set; }
        public string Dmode { get; set; }
        public string Dest { get; set; }
    }
}
