using System.ComponentModel;

namespace LoggingManagers.Helper
{
    /// <summary>
    /// Kind of log record; LoggingModule sends each under its name (GetEnumDescription falls back to it).
    /// </summary>
    public enum LogType
    {
        DeviceActivityLog,
        DeviceProductionLog,
        ComponentActivityLog,
        SageActivityLog,
        SageJobStatusLog,
        ExceptionLog,
        UserActivityLog,
        MessageLog,
    }

    /// <summary>
    /// What a LogBase record reports.
    /// </summary>
    public enum Action
    {
        /// <summary>
        /// Where a commissioned unit (an Ffcommissions row, ProductionStage 0) enters the production line.
        /// </summary>
        [Description("Unit Commissioned")]
        UnitCommissioned = 0,
        [Description("Black Box Test Start")]
        BlackBoxTestStart = 1,
        [Description("Black Box Test End")]
        BlackBoxTestEnd = 2,
        [Description("Final QC Start")]
        FinalQCStart = 3,
        [Description("Final QC End")]
        FinalQCEnd = 4,
        [Description("Device Commission Start")]
        DeviceCommissionStart = 5,
        [Description("Device Commission End")]
        DeviceCommissionEnd = 6,
        [Description("Device Commission End Fail")]
        DeviceCommissionEndFail = 7,
        [Description("Commission Remark Updated")]
        CommissionRemarkUpdated = 8,
        /// <summary>
        /// A device given to a company or site; GeneralLogService keeps these apart from the other device actions.
        /// </summary>
        DeviceAllocation = 9,
    }

    /// <summary>
    /// Who made the change that a log record reports.
    /// </summary>
    public enum UpdatedByUserSource
    {
    }
}
