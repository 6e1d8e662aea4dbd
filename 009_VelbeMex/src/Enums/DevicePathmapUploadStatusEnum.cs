/*
 * Stages of a device pathmap request, valued 1 to 10, each with a display text. Most values follow
 * the names from request through collection to upload. DeviceOffline (8) and Scheduled (10) sit
 * after the success states, though, so a larger value does not always mean a later step in that
 * sequence.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum DevicePathmapUploadStatusEnum
    {
        [Description("No Pathmap Request")]
        NoPathmapRequest = 1,

        [Description("Request Sent")]
        RequestSent = 2,

        [Description("Device Failed To Receive Request")]
        DeviceFailedToReceiveRequest = 3,

        [Description("Request Received By Device")]
        RequestReceivedByDevice = 4,

        [Description("Collecting Pathmap")]
        CollectingPathmap = 5,

        [Description("Collection Failed")]
        CollectionFailed = 6,

        [Description("Collection Success")]
        CollectionSuccess = 7,

        [Description("Device Offline")]
        DeviceOffline = 8,
        
        [Description("Uploaded To Server Successfully")]
        UploadedToServerSuccessfully = 9,

        [Description("Scheduled")]
        Scheduled = 10,
    }
}
