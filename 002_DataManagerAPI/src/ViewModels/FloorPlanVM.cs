using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// Occupancy of one area polygon on a floor plan (one Cube.js row, or a summary over a range).
    /// </summary>
    public class AreaPolygonData
    {
        public long TypeId { get; set; }
        public long RotateDegree { get; set; }
        public long AreaId { get; set; }
        public string AreaName { get; set; }
        public long FloorLevelAreaGroupId { get; set; }
        public string FloorLevelAreaGroupName { get; set; }
        public long SpaceTypeAreaGroupId { get; set; }
        public string SpaceTypeAreaGroupName { get; set; }
        public string PolygonId { get; set; }
        public string PolygonName { get; set; }
        public double PSO05 { get; set; }
        public double PSO05_T2 { get; set; }
        public double PSO05_T3 { get; set; }
        public double SSO02 { get; set; }
        public double SSU06 { get; set; }
        public double SSU03 { get; set; }
        public double AboveCapacityDuration { get; set; }
        public double Occupiedduration { get; set; }
        public double Duration { get; set; }
        public string Time { get; set; }
    }

    /// <summary>
    /// Occupancy of one area polygon averaged over a date range.
    /// </summary>
    public class AreaPolygonSummaryMaps
    {
        public long RotateDegree { get; set; }
        public long AreaId { get; set; }
        public string AreaName { get; set; }
        public long SpaceTypeAreaGroupId { get; set; }
        public string SpaceTypeAreaGroupName { get; set; }
        public string PolygonId { get; set; }
        public string PolygonName { get; set; }
        public double PSO05 { get; set; }
        public double PSO05_T2 { get; set; }
        public double PSO05_T3 { get; set; }
        public double SSO02 { get; set; }
        public double SSU06 { get; set; }
        public double SSU03 { get; set; }
    }

    /// <summary>
    /// The occupancy polygons of a floor plan at one time slot (1970-01-01: the summary of the range).
    /// </summary>
    public class AreaPolygonMap
    {
        public string DateTime { get; set; }
        public double SumPSO05 { get; set; }
        public string FloorPlanAreas { get; set; }
        public List<AreaPolygonData> OccupancyData { get; set; }
    }

    /// <summary>
    /// Footfall of one area spot on a floor plan.
    /// </summary>
    public class AreaSpotData
    {
        public long RotateDegree { get; set; }
        public long AreaId { get; set; }
        public string AreaName { get; set; }
        public long FloorLevelAreaGroupId { get; set; }
        public string FloorLevelAreaGroupName { get; set; }
        public long SpaceTypeAreaGroupId { get; set; }
        public string SpaceTypeAreaGroupName { get; set; }
        public string PolygonId { get; set; }
        public string PolygonName { get; set; }
        public double PFC01 { get; set; }
        public double PFC02 { get; set; }
        public string Time { get; set; }
    }

    /// <summary>
    /// The footfall spots of a floor plan at one time slot (1970-01-01: the summary of the range).
    /// </summary>
    public class AreaSpotMap
    {
        public string DateTime { get; set; }
        public double SumPFC01 { get; set; }
        public double SumPFC02 { get; set; }
        public string FloorPlanAreas { get; set; }
        public List<AreaSpotData> AreaSpotData { get; set; }
    }

    /// <summary>
    /// Occupancy of one area of an occupancy map (one Cube.js row, or a summary over a range).
    /// </summary>
    public class OccupancyData
    {
        public long AreaId { get; set; }
        public string AreaName { get; set; }
        public long FloorLevelAreaGroupId { get; set; }
        public string FloorLevelAreaGroupName { get; set; }
        public long SpaceTypeAreaGroupId { get; set; }
        public string SpaceTypeAreaGroupName { get; set; }
        public string PolygonId { get; set; }
        public string PolygonName { get; set; }
        public double PSO05 { get; set; }
        public double PSO05_T2 { get; set; }
        public double PSO05_T3 { get; set; }
        public double SSO02 { get; set; }
        public double SSU06 { get; set; }
        public double SSU03 { get; set; }
        public double AboveCapacityDuration { get; set; }
        public double Occupiedduration { get; set; }
        public double Duration { get; set; }
        public string Time { get; set; }
    }

    /// <summary>
    /// Occupancy of one area averaged over a date range.
    /// </summary>
    public class OccupancySummaryMaps
    {
        public long AreaId { get; set; }
        public string AreaName { get; set; }
        public long SpaceTypeAreaGroupId { get; set; }
        public string SpaceTypeAreaGroupName { get; set; }
        public string PolygonId { get; set; }
        public string PolygonName { get; set; }
        public double PSO05 { get; set; }
        public double PSO05_T2 { get; set; }
        public double PSO05_T3 { get; set; }
        public double SSO02 { get; set; }
        public double SSU06 { get; set; }
        public double SSU03 { get; set; }
    }

    /// <summary>
    /// The areas of an occupancy map at one time slot (1970-01-01: the summary of the range).
    /// </summary>
    public class OccupancyMap
    {
        public string DateTime { get; set; }
        public double SumPSO05 { get; set; }
        public string FloorPlanAreas { get; set; }
        public List<OccupancyData> OccupancyData { get; set; }
    }

    /// <summary>
    /// The occupancy of an area at one minute.
    /// </summary>
    public class OccupancySession
    {
        public long AreaId { get; set; }
        public double PSO05 { get; set; }
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// The visitor count at one minute.
    /// </summary>
    public class TillPrediction
    {
        public double PFC01 { get; set; }
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// The heat of one point of a floor plan: the count a device saw there.
    /// </summary>
    public class HeatPoint
    {
        public string DeviceSerial { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// The heat points of one floor plan.
    /// </summary>
    public class FloorPlanHeatMap
    {
        public long FloorplanId { get; set; }
        public long CompanyId { get; set; }
        public long BranchId { get; set; }
        public double MaxValue { get; set; }
        public List<HeatPoint> HeatPoints { get; set; }
    }
}
