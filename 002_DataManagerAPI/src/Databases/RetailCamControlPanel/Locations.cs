/*
 * A named location of a company, with an IsDeleted flag, keyed on Id by convention.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class Locations {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
    }
}
