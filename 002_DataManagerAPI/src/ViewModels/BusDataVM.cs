/*
 * Data-transfer classes with no methods: request shapes such as DataInputVM and
 * DataRetrievalViewModel, result rows such as OutputData with its PR02, PR06 and PR07 lists, and
 * reply wrappers such as MethodResponse and ResponseViewModel. Where a class sets initializers, a
 * new instance already carries -1 ids, empty strings, zero counts or empty lists. Where a class
 * sets none, its reference members stay null until a caller assigns them.
 */
using DataManagerAPI.Service;
using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One result row that sets its metric values beside the company, branch, area and camera the
    /// row names. A new instance reports -1 for each id, "" for each name or code and 0 for each
    /// scalar metric. So a row filled only with branch details still serializes CompanyId as -1
    /// rather than 0.
    /// </summary>
    public class OutputData
    {
        public DateTime LocalDateTime { get; set; }
        public long CompanyId { get; set; } = -1;
        public string CompanyName { get; set; } = "";
        public string CompanyCode { get; set; } = "";
        public long BranchId { get; set; } = -1;        
        public string BranchName { get; set; } = "";
        public string BranchCode { get; set; } = "";        
        public long AreaId { get; set; } = -1;
        public string AreaName { get; set; } = "";
        public long CameraId { get; set; } = -1;
        public string CameraName { get; set; } = "";

        public long FC01 { get; set; } = 0;
        public long FC02 { get; set; } = 0;
        public long FC03 { get; set; } = 0;
        public long FC04 { get; set; } = 0;
        public long SO01 { get; set; } = 0;
        public long PR01 { get; set; } = 0;
        /// <summary>
        /// The three list metrics start as empty lists, so callers can Add to them at once and see
        /// null only if they assign it.
        /// </summary>
        public List<PR02_Output> PR02 { get; set; } = new List<PR02_Output>();
        public long PR04 { get; set; } = 0;
        public long PR05 { get; set; } = 0;
        public List<PR06_Output> PR06 { get; set; } = new List<PR06_Output>();
        public List<PR07_Output> PR07 { get; set; } = new List<PR07_Output>();
    }

    public class PR02_Output
    {
        public int IssueType { get; set; }
        public long Count { get; set; }
        /// <summary>
        /// The issue's name and its device count, as GetData's PR02 groups them.
        /// </summary>
        public string Issue { get; set; }
        public int DeviceCount { get; set; }
    }
    public class PR06_Output
    {
        public string diff { get; set; }
        public long Count { get; set; }
        /// <summary>
        /// The branch alias and its count of offline devices, as GetData's PR06 groups them.
        /// </summary>
        public string BranchAlias { get; set; }
        public int TidakAktif { get; set; }
    }
    public class PR07_Output
    {
        public string AnalyzeType { get; set; }
        public long Count { get; set; }
    }
    public class QueryOutput
    {
        public DateTime ValueDateTime { get; set; }
        public long Total { get; set; }
    }
    /// <summary>
    /// Type picks a level from EnumItem.DataRetrievalLevel. The TypeCode, TypeIds and Metric lists
    /// are null until assigned, as are the nullable start and end times, while DataInterval and
    /// DataIntervalValue default to 0.
    /// </summary>
    public class DataInputVM {
        public EnumItem.DataRetrievalLevel Type { get; set; }
        public List<string> TypeCode { get; set; }
        public List<string> TypeIds { get; set; }
        public List<string> Metric { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public int DataInterval { get; set; }
        public int DataIntervalValue { get; set; }
    }
    /// <summary>
    /// Adds no members, so a BusDataInput carries exactly the fields of DataInputVM and can be
    /// passed wherever one is expected.
    /// </summary>
    public class BusDataInput : DataInputVM 
    {
    }
    public class BusDataOutput
    {
        public string BranchCode { get; set; }
        public DateTime LocalDateTime { get; set; }
        public int ValueIn { get; set; }
        public int ValueOut { get; set; }
        public double Lat { get; set; }
        public double Long { get; set; }
    }

    /// <summary>
    /// FC01VM and FC02VM share Type, TypeId and ValueDateTime and differ only in holding ValueIn or
    /// ValueOut as a double.
    /// </summary>
    public class FC01VM
    {
        public int Type { get; set; }
        public string TypeId { get; set; }
        public DateTime ValueDateTime { get; set; }
        public double ValueIn { get; set; }

    }

    public class FC02VM
    {
        public int Type { get; set; }
        public string TypeId { get; set; }
        public DateTime ValueDateTime { get; set; }
        public double ValueOut { get; set; }
    }

    /// <summary>
    /// GPS01VM and GPS02VM each carry one coordinate for a controller serial and time: only Lat
    /// here, only Long in GPS02VM.
    /// </summary>
    public class GPS01VM
    {
        public int Type { get; set; }
        public string TypeId { get; set; }
        public DateTime ValueDateTime { get; set; }
        public string ControllerSerial { get; set; }
        public double Lat { get; set; }
    }

    public class GPS02VM
    {
        public int Type { get; set; }
        public string TypeId { get; set; }
        public DateTime ValueDateTime { get; set; }
        public string ControllerSerial { get; set; }
        public double Long { get; set; }
    }

    public class VRVM
    {
        public int Value { get; set; }
    }

    /// <summary>
    /// StartTime and EndTime are full DateTime values. The five flags are independent bools, all
    /// false unless set.
    /// </summary>
    public class PulsarOperatingHour
    {
        public long TypeId { get; set; }
        public int DayOfWeek { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsOvernight { get; set; }
        public bool IsDayOff { get; set; }
        public bool IsWeekDay { get; set; }
        public bool IsSpecialOp { get; set; }
        public bool IsPublicHoliday { get; set; }
    }


    public class FirebaseDetailsVM
    {
        public string FCMSenderId { get; set; }
        public string FCMServerKey { get; set; }
    }

    /// <summary>
    /// FirstDayOfWeek, DateFormat, StartOfFinancialWeek and Currency are kept as strings. Each
    /// WorkWeekConfiguration entry pairs an int DayOfWeek with a weekday flag, and the list is null
    /// unless assigned.
    /// </summary>
    public class SiteGroupSettingValue
    {
        public string FirstDayOfWeek { get; set; }
        public List<SiteGroupWorkWeekConfiguration> WorkWeekConfiguration { get; set; }
        public string DateFormat { get; set; }
        public string StartOfFinancialWeek { get; set; }
        public string Currency { get; set; }
    }

    public class SiteGroupWorkWeekConfiguration
    {
        public int DayOfWeek { get; set; }
        public bool IsWeekday { get; set; }
    }

    public class VirtualDevice
    {
        public string PhysicalChipsetSerial { get; set; }
        public string VirtualChipsetSerial { get; set; }
    }

    /// <summary>
    /// Unlike DataInputVM, Type is a plain int, TypeId and MetricCode are single strings, and the
    /// start, end and Interval values stay text rather than DateTime.
    /// </summary>
    public class DataRetrievalViewModel
    {
        public int Type { get; set; }
        public string TypeId { get; set; }
        public string MetricCode { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public int IntervalValue { get; set; }
        public string Interval { get; set; }
    }

    /// <summary>
    /// IsSuccessful starts false while IsSuccess starts true, and Error and Message start empty.
    /// data and Data are distinct properties because C# names are case-sensitive, so setting one
    /// leaves the other null.
    /// </summary>
    public class MethodResponse
    {
        public bool IsSuccessful { get; set; }
        public string ErrorMessage { get; set; }
        public object data { get; set; }
        public object Data { get; set; }
        public bool IsSuccess { get; set; } = true;
        public string Error { get; set; } = "";
        public string Message { get; set; } = "";
    }

    /// <summary>
    /// ThresholdCount here is a list, while each MetricThresholdOutput row carries a single
    /// ThresholdCount with its Value for one TypeId, Type and MetricCode.
    /// </summary>
    public class MetricThresholdInput
    {
        public Guid ServerGuid { get; set; }        
        public long CompanyId { get; set; }
        public string TypeId { get; set; }
        public int? Type { get; set; }
        public string MetricCode { get; set; }
        public List<int> ThresholdCount { get; set; }
    }

    public class MetricThresholdOutput
    {
        public string TypeId { get; set; }
        public int? Type { get; set; }
        public string MetricCode { get; set; }
        public int ThresholdCount { get; set; }
        public double Value { get; set; }
    }

    public class ActiveUser 
    {
        public long UserID { get; set; }
        public bool isActive { get; set; }
        public String Name { get; set; }
        public String Email { get; set; }
        public int Target { get; set; }
    }

    /// <summary>
    /// Keeps workspace entries and internal notes as two separate lists, both null until assigned.
    /// They are linked only through shared fields such as DeviceSerial.
    /// </summary>
    public class GetDeviceInternalWorkspaceVMList
    {
        public List<DeviceInternalWorkspaceVM> deviceInternalWorkspaceList { get; set; }
        public List<DeviceInternalWorkspaceInternalNoteVM> deviceInternalWorkspaceInternalNotesList { get; set; }
    }

    /// <summary>
    /// IsSuccessful defaults to false and Data to an empty string, so an instance returned
    /// unchanged reads as failed with no payload.
    /// </summary>
    public class ResponseViewModel
    {
        public bool IsSuccessful { get; set; } = false;
        public string ErrorMessage { get; set; }
        public string Data { get; set; } = "";
    }
}
