using System;

namespace FensaTix.Database.Billing
{
    /// <summary>
    /// One charge of a device over a date span of a billing period (estimated or actual).
    /// </summary>
    public partial class UsageDetails
    {
        public string Id { get; set; }
        public string CompanySerial { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string PlanId { get; set; }
        public double ChargablePrice { get; set; }
        public string Currency { get; set; }
        public string IsActual { get; set; }
        public string BranchCode { get; set; }
        public long BranchId { get; set; }
        public string BranchName { get; set; }
    }
}
