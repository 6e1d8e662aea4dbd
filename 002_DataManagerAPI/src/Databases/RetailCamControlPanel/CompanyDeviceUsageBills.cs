/*
 * A company's device usage bill for the period from PeriodStartUtcDateTime to
 * PeriodEndUtcDateTime.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class CompanyDeviceUsageBills {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public System.DateTime PeriodStartUtcDateTime { get; set; }
        public System.DateTime PeriodEndUtcDateTime { get; set; }
    }
}
