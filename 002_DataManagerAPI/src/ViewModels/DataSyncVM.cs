/*
 * Carries data-sync updates: flag strings, DataSyncs entities and MiscVM key-value pairs, plus a
 * separate type pairing a DataType with a ReferenceKey.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    public class DataSyncUpdateCentralServerVM
    {
        public List<string> ToUpdateFlagList { get; set; }
        public List<DataSyncs> ToUpdateList { get; set; }
        public List<MiscVM> ToUpdateClientServerData { get; set; }
    }

    public class DataSyncDistinctKey
    {
        public string DataType { get; set; }
        public string ReferenceKey { get; set; }
    }

    public class MiscVM
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
