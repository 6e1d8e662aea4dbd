/*
 * Holds a device's pre-commission attributes; PreFinalQCVM and PreDeliveryVM reuse this shape
 * unchanged. PreDeliveryService copies these values onto entity rows and rewrites Remarks before
 * sending the detail back as JSON.
 */
namespace Service.ViewModel
{
    public class PreCommissionDetailVM
    {
        //INPUT SAMPLE
        //{
        //  "CompanySerial": "F1234567", 
        //  "Serial": "AXIS000001", (optional)
        //  "CameraLens": "xxx-lens-7.0mm-1.30f",
        //  "MacAddress": "EC:71:DB:32:63:1E",
        //  "CaseColour": "White",
        //  "Variant": "Pro",
        //  "Remarks": "Pre commission",
        //}

        public string CompanySerial { get; set; }
        public string Serial { get; set; }
        public string CameraLens { get; set; }
        public string MacAddress { get; set; }
        public string CaseColour { get; set; }
        public string Variant { get; set; }
        public string Remarks { get; set; }
        public string CMType { get; set; }
        public string ProductCode { get; set; }
        public string IOBoard { get; set; }
        public string Model { get; set; }
        public string RadioFrequency { get; set; }
        public int ProductType { get; set; }
        /// <summary>
        /// IsRMA and the two fault flags are public fields defaulting to false. Newtonsoft
        /// serializes public fields as well as properties.
        /// </summary>
        public bool IsRMA = false;
        public bool v7fault = false;
        public bool v8fault = false;
    }
}
