/*
 * Links a CxpanelId string to an FpbxId string, tagged by a Type string.
 */
using System;

namespace DataManagerAPI.Databases.FreePBX
{
    public class CxpanelManagedItems
    {
        public string CxpanelId { get; set; }
        public string FpbxId { get; set; }
        public string Type { get; set; }
    }
}
