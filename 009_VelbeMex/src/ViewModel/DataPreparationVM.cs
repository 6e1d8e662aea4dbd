/*
 * Job payload for one metric: a list of Data items, each naming an entity by integer type and id
 * with its scaled values.
 */
using System.Collections.Generic;

namespace VelbeMex.ViewModel
{
    public class DataPreparationVM
    {
        public string JobId { get; set; }
        public string Metric { get; set; }
        public List<Data> Data { get; set; }
        public int? TimeGranularity { get; set; }
    }

    public class Data
    {
        public int EntityType { get; set; }
        public long EntityTypeId { get; set; }
        public List<ScaledValue> ScaledValues { get; set; }
    }
}
