namespace FensaTix.TORTELIOEnum
{
    /// <summary>
    /// The kind of a rule (the RuleType column of Rules): ClientServer_RuleFactory builds the rule class of that name.
    /// </summary>
    public enum RuleType
    {
        ActiveLeadsTag = 1,
        ActiveLeadsUntag = 2,
        ActiveTrialTagUntag = 3,
        ActualBillingSummaryGeneration = 4,
        AutoReplyEvaluator = 5,
        CallCRMStillConsideringTORTELIO = 6,
        CallOverdueProcessing = 7,
        CallProposalSentButNoReplyNWNC = 8,
        DeviceFullStorageProcessing = 9,
        DeviceHighTemperatureProcessing = 10,
        DeviceLowStorageProcessing = 11,
        DeviceNoPowerProcessing = 12,
        DeviceOfflineAlert = 13,
        DeviceOfflineProcessing = 14,
        DeviceParamApplyFailedProcessing = 15,
        DeviceRaspicamNotRunningProcessing = 16,
        DeviceReadinessProcessing = 17,
        DeviceRebootProcessing = 18,
        DeviceSuspectedOfflineProcessing = 19,
        DeviceWifiCountingActivationProcessing = 20,
        DeviceWifiModuleActivationProcessing = 21,
        DeviceWifiSSIDActivationProcessing = 22,
        ServerMonitoringHealthCheck = 23,
        ServiceMonitoring = 24,
        SiteDiscrepancyProcessing = 25,
        VisitorInMonitor = 26,
        WashroomUsageBreached = 27,
        WeatherDataIngestionProcessing = 28,
        AutoScalingOnFootfallCountProcessing = 29,
    }

    /// <summary>
    /// The gateway a rule action sends its messages through (the Gateway column of RuleEngineActions).
    /// </summary>
    public enum MessageGateway
    {
        ControlPanelNotification = 1,
    }
}
