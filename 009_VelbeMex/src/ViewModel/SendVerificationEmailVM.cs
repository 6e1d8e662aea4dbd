/*
 * Site and company details for a verification email, with dates held as strings and a list of
 * attachment models.
 */
using System.Collections.Generic;

namespace VelbeMex.ViewModel
{
    public class SendVerificationEmailVM
    {
        public string CompanySerial { get; set; }
        public string SiteCode { get; set; }
        public string SiteName { get; set; }
        public string LastTunedDate { get; set; }
        public string LastCertifiedDate { get; set; }
        public List<NovuAttachmentVM> attachments { get; set; }

    }
}
