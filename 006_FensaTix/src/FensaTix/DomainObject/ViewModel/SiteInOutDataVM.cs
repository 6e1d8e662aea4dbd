using System;
using System.Collections.Generic;
using System.Globalization;

namespace FensaTix.DomainObject.ViewModel
{
    /// <summary>
    /// One bucket of a site's in and out counts, as the data parser writes it (a CSV line
    /// "BranchId,AreaId,ValueDateTime,FC01,FC02") and as it is produced to Kafka.
    /// </summary>
    public class SiteInOutDataKafkaPayload
    {
        public long BranchId { get; set; }
        public long AreaId { get; set; }
        public DateTime ValueDateTime { get; set; }
        public long FC01 { get; set; }
        public long FC02 { get; set; }

        /// <summary>
        /// Reads one CSV line of the parsed file.
        /// </summary>
        public static SiteInOutDataKafkaPayload FromCsv(string csvLine)
        {
            string[] values = csvLine.Split(',');
            return new SiteInOutDataKafkaPayload
            {
                BranchId = Convert.ToInt64(values[0]),
                AreaId = Convert.ToInt64(values[1]),
                ValueDateTime = DateTime.Parse(values[2], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal),
                FC01 = Convert.ToInt64(values[3]),
                FC02 = Convert.ToInt64(values[4])
            };
        }
    }

    /// <summary>
    /// The rows of one parsed file and their granularity (1: five-minute buckets).
    /// </summary>
    public class ImportSiteInOutDataRequest
    {
        public int Granularity { get; set; }
        public List<SiteInOutDataKafkaPayload> Data { get; set; }
    }
}
