/*
 * One company's settings keyed by CompanyId: week-start and financial-week strings, Wi-Fi and
 * layout flags, an integer account type, IsUsingAd with Adid, and the mail server settings.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class CompanySettings {
        public long CompanyId { get; set; }
        public string FirstDayOfWeek { get; set; }
        public string FinancialWeekDate { get; set; }
        public bool DisabledWifiModule { get; set; }
        public bool HideDeviceSsid { get; set; }
        public bool DisabledWifiCounting { get; set; }
        public bool ViewV9layout { get; set; }
        public int AccType { get; set; }
        public bool IsUsingAd { get; set; }
        public string Adid { get; set; }
        public string SmtpServer { get; set; }
        /// <summary>
        /// The port, authentication and SSL fields are nullable, so a company may leave them unset;
        /// readers must check for a value first.
        /// </summary>
        public int? SmtpPort { get; set; }
        public bool? SmtpRequiredAuthentication { get; set; }
        /// <summary>
        /// SmtpUseSsl is an int?, not a bool like SmtpRequiredAuthentication.
        /// </summary>
        public int? SmtpUseSsl { get; set; }
        public string SmtpFrom { get; set; }
        public string SmtpUsername { get; set; }
        public string SmtpPassword { get; set; }
    }
}
