using System;

namespace DataManagerAPI.Databases.DataManager
{
    /// <summary>
    /// A bus's GPS position, speeds, odometer and passenger counts, with the dates of its GPS and odometer readings.
    /// </summary>
    public partial class BusData
    {
        public long BusDataId { get; set; }
        public string Serial { get; set; }
        public long SiteId { get; set; }
        public double AverageSpeed { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double MaximumSpeed { get; set; }
        public Nullable<DateTime> ModDateGps { get; set; }
        public Nullable<DateTime> ModDateOdo { get; set; }
        public int NumberOfPassangerIn { get; set; }
        public int NumberOfPassangerOut { get; set; }
        public double Odometer { get; set; }
    }
}
