/*
 * Holds one key-value row as four strings: Key, Val, Type and Id, none of them numeric.
 */
using System;
namespace DataManagerAPI.Databases.FreePBX
{
    public partial class KvstoreConfigedit
    {
        public string Key { get; set; }
        public string Val { get; set; }
        public string Type { get; set; }
        public string Id { get; set; }
    }
}
