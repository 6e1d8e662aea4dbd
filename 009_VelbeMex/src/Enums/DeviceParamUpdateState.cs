/*
 * States of a device parameter update, valued 1 to 6. In value order they run from a new upload,
 * through repacking and notification, to success or to a server or device failure. Each has a
 * display text through DescriptionAttribute, and zero names no member.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{ 
    public enum DeviceParamUpdateState
    {
        [Description("New Param Uploaded")]
        NewParamUploaded = 1,

        [Description("Param Repack Failed")]
        ParamRepackFailed = 2,

        [Description("New Param Notification Sent")]
        NewParamNotificationSent = 3,

        [Description("Param Retrieved & Applied Successfully")]
        ParamRetrievedAndApplied = 4,

        [Description("Param Update Failed, Server Error")]
        ParamUpdateFailedServerError = 5,

        [Description("Param Update Failed, Device Error")]
        ParamUpdateFailedDeviceError = 6,
    }
}
