/*
 * A company's named support service plan, tied to a server guid and a base plan id.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class SupportServicePlans {
        public long Id { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public string Name { get; set; }
        public long BasePlanId { get; set; }
    }
}
