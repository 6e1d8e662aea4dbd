namespace FensaTix.TORTELIOEnum
{
    // The FensaTix enums (also called FFCEnum and FCEnum).

    /// <summary>
    /// The state of a device configuration job.
    /// </summary>
    public enum DeviceConfigurationJobStatus
    {
        Pending = 0,
    }

    /// <summary>
    /// The kind of owner of a contact or recipient group.
    /// </summary>
    public enum Entity
    {
        Customer = 1,
        Reseller = 2,
    }

    /// <summary>
    /// The logs of the logging module that device actions of site refurbishment go to.
    /// </summary>
    public enum SiteRefurbishment_LogType
    {
        Device = 1,
    }

    /// <summary>
    /// The logs of the Sage service (its /Log route) that billing activity goes to.
    /// </summary>
    public enum LogType
    {
        SageSync = 1,
    }
}
