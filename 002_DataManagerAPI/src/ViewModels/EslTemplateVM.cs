/*
 * SaveObj carries configuration changes for one AreaId. An instance built without setting them has
 * IsUpdate and IsOwnServerNotMeta true, FromDataSyncToCentralServer false and ClientDataSyncValue
 * empty, and DeleteObj holds only an AreaId.
 */
using System.Collections.Generic;
using DataManagerAPI.EnumItem;

namespace DataManagerAPI.ViewModels
{
    public class SaveObj
    {
        public string serverGuid { get; set; }
        public bool IsUpdate { get; set; } = true;
        public long AreaId { get; set; }
        public List<ConfigurationChange> configurationChanges { get; set; }
        public bool IsOwnServerNotMeta { get; set; } = true;
        public bool FromDataSyncToCentralServer { get; set; } = false;
        public string ClientDataSyncValue { get; set; } = "";
    }

    public class DeleteObj
    {
        public long AreaId { get; set; }
    }
}
