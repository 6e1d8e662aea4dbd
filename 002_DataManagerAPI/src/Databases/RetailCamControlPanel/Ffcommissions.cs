/*
 * A commissioning record of a device named by CompanySerial, Serial and MacAddress: product code,
 * case colour, type, variant, grade, remark, manufacturing order, camera degree as an int, status,
 * production stage, an RMA flag and the last update time.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class Ffcommissions {
        public long Id { get; set; }
        public string CompanySerial { get; set; }
        public string Serial { get; set; }
        public string MacAddress { get; set; }
        public string ProductCode { get; set; }
        public string CaseColour { get; set; }
        public string Cmtype { get; set; }
        public string Variant { get; set; }
        public string Grade { get; set; }
        public string Remark { get; set; }
        public string ManufacturingOrderName { get; set; }
        public int CameraDegree { get; set; }
        public int Status { get; set; }
        public long ProductionStage { get; set; }
        public long OdooUserId { get; set; }
        public bool IsRma { get; set; }
        public System.DateTime UpdatedDateTime { get; set; }
    }
}
