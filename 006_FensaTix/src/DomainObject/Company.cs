using System;
using System.Linq;
using System.Net.Sockets;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using FensaTix.DomainObject.ViewModel;

namespace DomainObject.Company
{
    /// <summary>
    /// A company and its directory settings, kept in its CompanySettings row (IsUsingAd, Adid).
    /// </summary>
    public class Company
    {
        /// <summary>
        /// The port a directory server answers LDAP on.
        /// </summary>
        private const int LdapPort = 389;

        public long Id { get; set; }
        public bool IsUsingAD { get; set; }
        public string ADId { get; set; }

        public Company(CompanyVM companyVM)
        {
            // CompanyController.GetCompanySettings hands over null for a company that has no CompanySettings row.
            if (companyVM == null)
            {
                return;
            }
            Id = companyVM.Id;
            IsUsingAD = companyVM.IsUsingAD;
            ADId = companyVM.ADId;
        }

        /// <summary>
        /// Reads the directory settings from the company's CompanySettings row.
        /// </summary>
        public void GetLDAPInfo()
        {
            using var db = new RetailCamControlPanelContext();
            CompanySettings settings = db.CompanySettings.FirstOrDefault(f => f.CompanyId == Id);
            if (settings != null)
            {
                IsUsingAD = settings.IsUsingAd;
                ADId = settings.Adid;
            }
        }

        /// <summary>
        /// Writes the directory settings to the company's CompanySettings row, adding the row when it has none.
        /// </summary>
        public ResponseVM UpsertLDAP()
        {
            using var db = new RetailCamControlPanelContext();
            CompanySettings settings = db.CompanySettings.FirstOrDefault(f => f.CompanyId == Id);
            if (settings == null)
            {
                settings = new CompanySettings { CompanyId = Id };
                db.CompanySettings.Add(settings);
            }
            settings.IsUsingAd = IsUsingAD;
            settings.Adid = ADId;
            db.SaveChanges();
            return ResponseVM.CreateSuccess("Company settings saved");
        }

        /// <summary>
        /// True when the directory host (ADId, "host" or "host:port") accepts a connection on its LDAP port.
        /// </summary>
        public bool TestLDAPConnection()
        {
            if (string.IsNullOrWhiteSpace(ADId))
            {
                return false;
            }
            string[] hostAndPort = ADId.Trim().Split(':');
            int port = hostAndPort.Length > 1 ? int.Parse(hostAndPort[1]) : LdapPort;
            try
            {
                using var client = new TcpClient();
                return client.ConnectAsync(hostAndPort[0], port).Wait(TimeSpan.FromSeconds(5)) && client.Connected;
            }
            catch (AggregateException)
            {
                return false;
            }
        }
    }
}
