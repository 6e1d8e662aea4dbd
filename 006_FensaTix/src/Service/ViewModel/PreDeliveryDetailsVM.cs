/*
 * PreDeliveryDetailsVM is the JSON body parsed by EndPreDelivery and SavePreDeliveryDetails. Those
 * methods take CompanySerial from their argument rather than from this body.
 */
using System;

namespace Service.ViewModel
{
    public class PreDeliveryVM : PreCommissionDetailVM { }
    public class PreDeliveryDetailsVM
    {
        public string Id { get; set; }
        public string CompanySerial { get; set; }
        public string Grade { get; set; }
        public string Remark { get; set; }
        public DateTime CreatedUtcDateTime { get; set; }
        public long OdooUserId { get; set; }
        public string Details { get; set; }
    }
}
