/*
 * Pairs a PageNumber string with an Ext string, both kept as text.
 */
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class PagingGroups
    {
        public string PageNumber { get; set; }
        public string Ext { get; set; }
    }
}
