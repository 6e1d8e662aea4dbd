/*
 * Links a company and a device to reseller details. Every string except CompanySerial and Serial
 * defaults to empty, and the ids default to 0, so those fields never start null.
 */
using Service.ViewModel;

namespace Service.ViewModel
{
    public class ResellerDetailsViewModel
    {
        public long CompanyId { get; set; }
        public string ServerGuid { get; set; } = "";
        public string CompanySerial { get; set; }
        public string Serial { get; set; }
        public long OdooPartnerId { get; set; } = 0;
        public long ResellerId { get; set; } = 0;
        public string ResellerName { get; set; } = "";
        public string ResellerEmail { get; set; } = "";
        public string SageReferenceId { get; set; } = "";
    }

}
