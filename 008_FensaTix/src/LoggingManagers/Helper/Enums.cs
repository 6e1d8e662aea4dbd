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
        /// A device given to a company or site; GeneralLogService keeps these apart from the other device actions.
        /// </summary>
        DeviceAllocation = 1,
    }

    /// <summary>
    /// Who made the change that a log record reports.
    /// </summary>
    public enum UpdatedByUserSource
    {
    }
}
