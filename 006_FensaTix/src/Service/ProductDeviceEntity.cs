using System;

namespace Service
{
    /// <summary>
    /// A row of the Cube.js cube "pre_delivery": the pre-delivery result of a device.
    /// </summary>
    public class PreDeliveryDetail
    {
        public string CompanySerial { get; set; }
        public string Grade { get; set; }
        public string Remark { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public long OdooUserId { get; set; }
        public string Details { get; set; }
    }

    /// <summary>
    /// A row of the Cube.js cube "product_device_entity": a device of the production line.
    /// </summary>
    public class ProductDeviceEntity
    {
        public string CompanySerial { get; set; }
        public string Serial { get; set; }
        public string MacAddress { get; set; }
        public string ProductCode { get; set; }
        public string ManufacturingOrderName { get; set; }
        public string Grade { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>
    /// A production device row with its pre-commission attributes and the user who asked for it.
    /// </summary>
    public class ProductDeviceEntityExtend : ProductDeviceEntity
    {
        public long OdooUserId { get; set; }
        public string VariantName { get; set; }
        public string RadioFrequency { get; set; }
        public string CaseColour { get; set; }
        public string CameraLens { get; set; }
        public string CMType { get; set; }
        public string BoardVersion { get; set; }
        public int ProductType { get; set; }
    }
}
