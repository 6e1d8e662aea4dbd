/*
 * Models a camera occupancy reading as a nested tree: the reading holds time data, which lists
 * regions, each region lists people types with a count, and each type lists objects with their
 * paths. List properties stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace DataManagerAPI.Models
{
    public class CameraOccupancyVM
    {
        public DateTime UtcDateTime { get; set; }
        public DateTime LocalDateTime { get; set; }
        public DateTime UploadedLocalDateTime { get; set; }
        public DateTime UploadedUTCDateTime { get; set; }
        public string MetricType { get; set; }
        public string CameraSerial { get; set; }
        public DateTimeData DateTimeData { get; set; }
    }
    public class DateTimeData
    {        
        public List<RegionData> RegionData { get; set; }
    }
    public class RegionData
    {
        public long RegionID { get; set; }
        public List<PeopleTypeData> PeopleTypeData { get; set; }
    }

    public class PeopleTypeData 
    {
        /// <summary>
        /// Stored separately; nothing here ties it to the number of ObjectData entries.
        /// </summary>
        public int ObjectCount { get; set; }
        public int PeopleTypeID { get; set; }
        public List<ObjectData> ObjectData { get; set; }
    }

    public class ObjectData
    {
        public List<List<int>> PathXY { get; set; }
        public long ObjectID { get; set; }
    }
}
