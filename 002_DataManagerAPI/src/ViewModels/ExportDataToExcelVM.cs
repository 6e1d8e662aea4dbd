using System;
using System.Collections.Generic;
using System.Data;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One column of an exported sheet (the row type's property and its header), and the outcome of an export: the file
    /// written under ExportExcel/ (served at /ExportExcel) or why it failed.
    /// </summary>
    public class ExportViewModel
    {
        public ExportViewModel()
        {
        }

        public ExportViewModel(string propertyName, string columnName)
        {
            PropertyName = propertyName;
            ColumnName = columnName;
        }

        public string PropertyName { get; set; }
        public string ColumnName { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The rows of the three sheets of an issue tracker export.
    /// </summary>
    public class ExportDataToExcelViewModel
    {
        public List<SummaryData> Summary { get; set; } = new List<SummaryData>();
        public List<SiteData> Sites { get; set; } = new List<SiteData>();
        public List<DeviceData> Devices { get; set; } = new List<DeviceData>();
    }

    /// <summary>
    /// A company's row of the Summary sheet.
    /// </summary>
    public class SummaryData
    {
        public string CompanyName { get; set; }
        public int TotalSites { get; set; }
        public int TotalDevices { get; set; }
        public int TotalOfflineDevices { get; set; }
        public string ServerAddress { get; set; }
        public int TotalUnverified { get; set; }
        public string ScheduleReportSentStatus { get; set; }
        public int TotalIssueRaised { get; set; }
        public int FensatixToAction { get; set; }
        public int CustomerToAction { get; set; }
    }

    /// <summary>
    /// A site's row of the Sites sheet (the columns the sheet names).
    /// </summary>
    public class SiteData
    {
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public long ID { get; set; }
        public string CustomerCategory { get; set; }
        public string CustomerComment { get; set; }
        public DateTime? CustomerLastUpdateDate { get; set; }
        public string FensatixCategory { get; set; }
        public string FensatixComment { get; set; }
        public DateTime? FensatixLastUpdateDate { get; set; }
        public string ProactiveStages { get; set; }
        public string ProactiveSupportPersonName { get; set; }
        public DateTime? ProactiveLineUpdateDateTime { get; set; }
    }

    /// <summary>
    /// A device's row of the Devices sheet.
    /// </summary>
    public class DeviceData
    {
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string DeviceName { get; set; }
        public string Serial { get; set; }
        public string CompanySerial { get; set; }
        public string Firmware { get; set; }
        public DateTime SiteVerificationDate { get; set; }
        public int? IsOnline { get; set; }
        public DateTime? LastHeartbeatDateTime { get; set; }
        public int LEDLight { get; set; }
        public DateTime? AllocationDate { get; set; }
        public DateTime? VerificationStartDate { get; set; }
        public DateTime? VerifiedDate { get; set; }
        public string AccuracyAuditStage { get; set; }
        public string SLA { get; set; }
        public DateTime? WarrantyExpiryDate { get; set; }
        public bool DisabledStatus { get; set; }
        public string SystemMessage { get; set; }
        public DateTime PurchaseOrderDate { get; set; }
        public string FirstAllocatedBranchCode { get; set; }
        public long? FIrstAllocatedBranchID { get; set; }
        public string FIrstAllocatedBranchName { get; set; }
        public DateTime? FirstAllocationDateTime { get; set; }
        public DateTime? LastAllocationDateTime { get; set; }
    }

    /// <summary>
    /// A device of AllServerDeviceView as the export reads it (copied by property name), with the purchase order date
    /// that the central portal adds.
    /// </summary>
    public class AllServerDevicesVM
    {
        public string Serial { get; set; }
        public string ServerGuid { get; set; }
        public long BranchId { get; set; }
        public string Server { get; set; }
        public int? IsOnline { get; set; }
        public bool? IsVerified { get; set; }
        public long? LastHeartBeat { get; set; }
        public string ReportSendStatus { get; set; }
        public string FfcdataIssueCategory { get; set; }
        public string CustomerDataIssueCategory { get; set; }
        public long? FfcdataIssueCommentTimestamp { get; set; }
        public long? CustomerDataIssueCommentTimestamp { get; set; }
        public DateTime? PurchaseOrderDate { get; set; }
    }

    /// <summary>
    /// An accuracy audit stage as the Central Control Panel API lists it.
    /// </summary>
    public class AccuracyAuditStageViewModel
    {
        public int StageValue { get; set; }
        public string StageName { get; set; }
    }

    /// <summary>
    /// One sheet of an Excel export: its rows and its name.
    /// </summary>
    public class DataTableViewModel
    {
        public DataTableViewModel(DataTable table, string sheetName)
        {
            Table = table;
            SheetName = sheetName;
        }

        public DataTable Table { get; set; }
        public string SheetName { get; set; }
    }

    /// <summary>
    /// The outside applications whose address a setting of Config.json gives ({name}Url).
    /// </summary>
    public enum ProjectEnum
    {
        CentralControlPanelAPI,
    }
}
