namespace DataManagerAPI.EnumItem
{
    /// <summary>
    /// The metric query ids of a widget query (MetricVM.QueryId); they share that number space with QueryType.
    /// </summary>
    public enum MetricType
    {
        OccupancyCount = 1,
    }

    /// <summary>
    /// The map query ids of a widget query (MetricVM.QueryId).
    /// </summary>
    public enum QueryType
    {
        HeatMap = 101,
        CircleHeatMap = 102,
        PathingMap = 103,
        PathingMapArrow = 104,
    }

    /// <summary>
    /// A device's issue, in the order GetData's PR02 tests the conditions (0: none of them).
    /// </summary>
    public enum DeviceIssueType
    {
        None = 0,
        LowStorage = 1,
        FrequentReboot = 2,
        RaspicamNotRunning = 3,
        CameraNotDetected = 4,
        LowMemory = 5,
        HighTemperature = 6,
    }
}
