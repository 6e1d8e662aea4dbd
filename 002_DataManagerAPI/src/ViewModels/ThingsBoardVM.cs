using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The IoT platform's login body.
    /// </summary>
    public class AuthorizeVM
    {
        public string username { get; set; }
        public string password { get; set; }
    }

    /// <summary>
    /// The IoT platform's login reply: the bearer token sent as X-Authorization.
    /// </summary>
    public class AuthorizeResponseVM
    {
        public string token { get; set; }
    }

    /// <summary>
    /// Body of a new asset; type tells Company, Site, Area, Location and FloorPlan apart.
    /// </summary>
    public class CreateAssetPayload
    {
        public string name { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Body of a new device.
    /// </summary>
    public class CreateDevicePayload
    {
        public string name { get; set; }
    }

    /// <summary>
    /// One end of a relation: the platform id and ASSET or DEVICE.
    /// </summary>
    public class EntityVM
    {
        public string id { get; set; }
        public string entityType { get; set; }
    }

    /// <summary>
    /// Body of a new relation, from parent to child, with optional additional info.
    /// </summary>
    public class CreateRelationPayload
    {
        public EntityVM from { get; set; }
        public EntityVM to { get; set; }
        public object additionalInfo { get; set; }
    }

    /// <summary>
    /// The part of an asset or device the lookups read: its platform id.
    /// </summary>
    public class GetAssetOrDeviceSuccessResponse
    {
        public EntityVM id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Server-scope attributes of a company asset.
    /// </summary>
    public class CompanyAttribute
    {
        public long CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyCode { get; set; }
    }

    /// <summary>
    /// Server-scope attributes of a site asset; OperatingHours holds keys "0" to "6" (DayOfWeek).
    /// </summary>
    public class SiteAttribute
    {
        public string Id { get; set; }
        public long SiteId { get; set; }
        public string SiteName { get; set; }
        public string SiteCode { get; set; }
        public Dictionary<string, List<object>> OperatingHours { get; set; }
    }

    /// <summary>
    /// Server-scope attributes of an area asset.
    /// </summary>
    public class AreaAttribute
    {
        public string Id { get; set; }
        public long AreaId { get; set; }
        public string AreaName { get; set; }
        public System.Guid? AreaGroupTypeId { get; set; }
    }

    /// <summary>
    /// Server-scope attributes of a location asset.
    /// </summary>
    public class LocationAttribute
    {
        public string LocationId { get; set; }
        public string LocationName { get; set; }
    }

    /// <summary>
    /// Server-scope attributes of a floor plan asset.
    /// </summary>
    public class FloorPlanAttribute
    {
        public long Id { get; set; }
    }

    /// <summary>
    /// Server-scope attributes of a device.
    /// </summary>
    public class DeviceAttribute
    {
        public long CameraId { get; set; }
        public string CameraName { get; set; }
        public string Serial { get; set; }
        public string CompanySerial { get; set; }
    }

    /// <summary>
    /// Additional info of an area-to-device relation: the in/out direction of each ROI line.
    /// </summary>
    public class AreaDeviceAdditionalInfo
    {
        public roi roi { get; set; }
    }

    public class roi
    {
        public roi_line roi_1 { get; set; }
        public roi_line roi_2 { get; set; }
        public roi_line roi_3 { get; set; }
        public roi_line roi_4 { get; set; }
        public roi_line roi_5 { get; set; }
        public roi_line roi_6 { get; set; }
        public roi_line roi_7 { get; set; }
        public roi_line roi_8 { get; set; }
    }

    /// <summary>
    /// "in" or "out" for each of the two lines of one ROI.
    /// </summary>
    public class roi_line
    {
        public string line_1 { get; set; }
        public string line_2 { get; set; }
    }
}
