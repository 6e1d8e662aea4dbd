namespace FensaTix.TORTELIOEnum
{
    // The FensaTix enums (also called FFCEnum and FCEnum).

    /// <summary>
    /// The state of a device configuration job.
    /// </summary>
    public enum DeviceConfigurationJobStatus
    {
    }
}
