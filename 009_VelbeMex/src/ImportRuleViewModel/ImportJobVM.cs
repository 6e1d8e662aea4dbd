/*
 * Describes an import job as a data type enum, its parameters, a data source and an EntityData
 * pair whose Info and Data are both untyped objects.
 */
using VelbeMex.Enums;

namespace VelbeMex.ImportRuleViewModel
{
    public class ImportJobVM
    {
        public VelbeMex.Enums.DataType DataType { get; set; }

        public ImportJobParam Params { get; set; }

        public DataSource Source { get; set; }

        public EntityData EntityData { get; set; }

    }

    public class EntityData
    {
        public object Info { get; set; }
        public object Data { get; set; }
    }
}
