namespace FensaTix.TORTELIOEnum
{
    /// <summary>
    /// What a counter is configured to count (CounterUsageConfigurations.UsageType).
    /// </summary>
    public enum EUsageType
    {
        SiteEntrance = 1,
    }
}
