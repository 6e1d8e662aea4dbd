/*
 * Device event kinds valued 1 to 21 with no gaps. The #region blocks group the abnormal-data and
 * abnormal-environment kinds but change no value. ConfigurationRequestType names request kinds for
 * many of these events under other numbers, so a value here cannot be cast across to it.
 */
namespace VelbeMex.Enums
{
    public enum DeviceEventType
    {
        #region AbnormalData Device
        AbnormalData_DeviceNoise = 1,
        AbnormalData_HourlySpike = 2,
        AbnormalData_MissingData = 3,
        AbnormalData_StepChanged = 4,
        #endregion AbnormalData Device

        #region AbnormalEnvironment Device
        AbnormalEnvironment_SuddenLightingChanged = 5,
        AbnormalEnvironment_SignificantLiveViewChanged = 6,
        #endregion AbnormalEnvironment Device

        LowStorage = 7,
        Offline = 8,
        RaspicamNotRunning = 9,
        Readiness = 10,
        Reboot = 11,
        TagAutoDeviceApplyFail = 12,
        HighTemperature = 13,
        FullStorage = 14,
        NoPower = 15,
        EnvironmentLearningObjectDetected = 16,
        SuspectedOffline = 17,
        SnoozeSuspectedOffline = 18,
        PhysicalRebootRequired = 19,
        FlickerDetected = 20,
        CM4StereoImageAnalyzerBlocked = 21,
    }
}
