/*
 * Names the built-in system tags, covering device health, environment, object detection, chat
 * follow-up and server load conditions.
 */
namespace VelbeMex.Enums.TagModule
{
    public enum SystemTagEnum
    {
        /// <summary>
        /// Values are implicit from 1, so each member's number depends on its position, and
        /// inserting a member in the middle renumbers every later one.
        /// </summary>
        HighDiscrepency = 1,
        ReadyDevice,
        ParamApplyFailed,
        Reboot,
        LowStorage,
        HighTemperature,
        Offline,
        RaspicamNotRunning,
        DeviceAbnormalNoise,
        DeviceAbnormalSpike,
        DeviceAbnormalMissingData,
        DeviceAbnormalStepChanged,
        /// <summary>
        /// Underscores in these names separate a group from its specific condition.
        /// </summary>
        DeviceAbnormalEnvironment_SuddenLightingChanged,
        DeviceAbnormalEnvironment_SignificantLiveViewChanged,
        FullStorage,
        NoPower,
        DataAvailableBeforeFirstTuned,
        DataAvailableDuringPublicHoliday,
        ObjectDetection_Carpet,
        ObjectDetection_ExitSign,
        ObjectDetection_Eas_or_Cone,
        SuspectedOffline,
        SnoozeSuspectedOffline,
        EnvironmentLeaningObjectDetected,
        SmartOccupancyDiscrepancy,
        RocketChatAddressed,
        RocketChatNotAddressed,
        RocketChatNoResponse,
        ServerHighCPU,
        ServerHighRAM,
        ServerHighStorage,
        PhysicalRebootRequired,
        FlickerDetected,
        CM4StereoImageAnalyzerBlocked
    }
}
