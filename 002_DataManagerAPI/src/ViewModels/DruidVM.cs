/*
 * Row shapes for bus trip, counting and GPS data, plus site-area counting rows, all holding values
 * with no behavior. BusData and device15mData keep ids and times as strings, while the site-area
 * rows type them as long, bool and nullable DateTime. A value moved from one shape to the other
 * therefore needs converting. DruidBusDataVM declares no members, and SiteArea1DCountingData and
 * SiteArea1HCountingData declare the same members, differing only in where __time sits.
 */
using System;

namespace DataManagerAPI.ViewModels
{
    public class DruidBusDataVM
    {

    }

    /// <summary>
    /// Ties trip, route, station, bus and site ids with scheduled and actual times, all as strings,
    /// to long discrepancy, ticket and FC01_1, FC02_1, SO01_1 counts.
    /// </summary>
    public class BusData
    {
        public string CompanyId { get; set; }
        public string BusId { get; set; }
        public string BranchId { get; set; }
        public string AreaId { get; set; }
        public string RouteId { get; set; }
        public string TripId { get; set; }
        public string StationId { get; set; }
        public string ScheduledStartTime { get; set; }
        public string ActualArrivalDateTime { get; set; }
        public long ArrivalTimeDiscrepancy { get; set; }
        public long TicketSold { get; set; }
        /// <summary>
        /// TicketDiscrepancyCount and TicketDiscrepancyCountAbs are both stored and neither is
        /// computed from the other here, so a producer must set each.
        /// </summary>
        public long TicketDiscrepancyCount { get; set; }
        public long TicketDiscrepancyCountAbs { get; set; }
        public long FC01_1 { get; set; }
        public long FC02_1 { get; set; }
        public long SO01_1 { get; set; }
    }

    /// <summary>
    /// A running total for one AreaId, both held as long.
    /// </summary>
    public class TripAreaCumulativeCount
    {
        public long AreaId { get; set; }
        public long CumulativeCount { get; set; }
    }

    /// <summary>
    /// Uses the same ids as the site-area rows but as strings, and IsOperating, OperateDate and
    /// __time are strings too, so comparing them with typed rows needs parsing first.
    /// </summary>
    public class device15mData
    {
        public string AreaId { get; set; }
        public string BranchId { get; set; }
        public string CompanyId { get; set; }
        public long FC01 { get; set; }
        public long FC02 { get; set; }
        public string IsOperating { get; set; }
        public string OperateDate { get; set; }
        public long SO01 { get; set; }
        public string Serial { get; set; }
        public string __time { get; set; }
    }

    /// <summary>
    /// The first four members join a camera serial with its nearest station, that distance and a
    /// local time.
    /// </summary>
    public class BusGPSData
    {
        public string CameraSerial { get; set; }
        public string NearestStationId { get; set; }
        public DateTime LocalDateTime { get; set; }
        public double NearestStationDist { get; set; }
        /// <summary>
        /// The bus's own reading (the bus data API's GPS rows): serial, position, speeds, odometer and its date.
        /// </summary>
        public string serial { get; set; }
        public double lat { get; set; }
        /// <summary>
        /// The @ escapes the C# keyword, so the property's name is still long when reflected or
        /// serialized.
        /// </summary>
        public double @long { get; set; }
        public double averageSpeed { get; set; }
        public double maxSpeed { get; set; }
        public double odometer { get; set; }
        public DateTime modDate { get; set; }
    }

    /// <summary>
    /// Occupancy starts at 0, so a record with no count set reads as empty rather than missing.
    /// </summary>
    public class BusTripOccupancyRecord
    {
        public string BusTripId { get; set; }
        public int Occupancy { get; set; } = 0;
    }

    /// <summary>
    /// The first group holds site ids as strings with FC01_1, FC02_1, SO01_1 counts and a local
    /// time.
    /// </summary>
    public class BusCountingData
    {
        public string BranchId { get; set; }
        public string CompanyId { get; set; }
        public string AreaId { get; set; }
        public long FC01_1 { get; set; }
        public long FC02_1 { get; set; }
        public long SO01_1 { get; set; }
        public DateTime LocalDateTime { get; set; }
        /// <summary>
        /// The bus's own count (the bus data API's counting rows): its trip link id, serial, passengers in
        /// (counting1) and out (counting2) and its date.
        /// </summary>
        public long id { get; set; }
        public string serial { get; set; }
        public int counting1 { get; set; }
        public int counting2 { get; set; }
        public DateTime modDate { get; set; }
    }

    /// <summary>
    /// The nullable __time and OperateDate stay null when a row lacks them, while the bool flags
    /// default to false and the counts to 0. FC01_SUM and FC02_SUM are int, unlike the long counts
    /// beside them, so their range ends at 2,147,483,647.
    /// </summary>
    public class SiteArea1DCountingData
    {
        public DateTime? __time { get; set; }
        public long AreaId { get; set; }
        public long BranchId { get; set; }
        public long CompanyId { get; set; }
        public int FC01_SUM { get; set; }
        public long FC01 { get; set; }
        public long FC01_1 { get; set; }
        public long FC01_11 { get; set; }
        public long FC01_12 { get; set; }
        public long FC01_21 { get; set; }
        public int FC02_SUM { get; set; }
        public long FC02 { get; set; }
        public long FC02_1 { get; set; }
        public long FC02_11 { get; set; }
        public long FC02_12 { get; set; }
        public long FC02_21 { get; set; }
        public long FC05 { get; set; }
        public long FC05_11 { get; set; }
        public bool IsOperating { get; set; }
        public bool IsSpecialOp { get; set; }
        public bool IsWeekDay { get; set; }
        public DateTime? OperateDate { get; set; }
        public long SO01 { get; set; }
        public long SO01_1 { get; set; }
        public long SO01_11 { get; set; }
        public long SO01_12 { get; set; }
        public long SO01_21 { get; set; }
        public long SO05_1 { get; set; }
        public long SO05_11 { get; set; }
        public long SO05_12 { get; set; }
        public long SO05_21 { get; set; }
    }

    /// <summary>
    /// Declares the same members as SiteArea1DCountingData with __time placed last. The two are
    /// separate types, so one can't be assigned to the other without copying each property.
    /// </summary>
    public class SiteArea1HCountingData
    {
        public long AreaId { get; set; }
        public long BranchId { get; set; }
        public long CompanyId { get; set; }
        public int FC01_SUM { get; set; }
        public long FC01 { get; set; }
        public long FC01_1 { get; set; }
        public long FC01_11 { get; set; }
        public long FC01_12 { get; set; }
        public long FC01_21 { get; set; }
        public int FC02_SUM { get; set; }
        public long FC02 { get; set; }
        public long FC02_1 { get; set; }
        public long FC02_11 { get; set; }
        public long FC02_12 { get; set; }
        public long FC02_21 { get; set; }
        public long FC05 { get; set; }
        public long FC05_11 { get; set; }
        public bool IsOperating { get; set; }
        public bool IsSpecialOp { get; set; }
        public bool IsWeekDay { get; set; }
        public DateTime? OperateDate { get; set; }
        public long SO01 { get; set; }
        public long SO01_1 { get; set; }
        public long SO01_11 { get; set; }
        public long SO01_12 { get; set; }
        public long SO01_21 { get; set; }
        public long SO05_1 { get; set; }
        public long SO05_11 { get; set; }
        public long SO05_12 { get; set; }
        public long SO05_21 { get; set; }
        public DateTime? __time { get; set; }
    }
}
