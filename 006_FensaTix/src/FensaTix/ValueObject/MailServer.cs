/*
 * Builds SMTP settings from a company's settings row when that row names a server. Otherwise it
 * parses the "MailServer" setting from HelperUtility as JSON.
 */
using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.TORTELIOEnum;
using Newtonsoft.Json.Linq;
using HelperUtility = DataManagerAPI.Helpers.Utility;

namespace FensaTix.ValueObject
{
    /// <summary>
    /// The SMTP server a company's mails go out through: its CompanySettings' Smtp* columns, or, for a company that
    /// names no server, Config.json's MailServer object (the system's server).
    /// </summary>
    public class MailServer
    {
        public string SMTPServer { get; }
        public int SMTPPort { get; }
        public bool SMTPRequiredAuthentication { get; }
        public SSLType SMTPUseSSL { get; set; }
        public string SMTPFrom { get; }
        public string SMTPUsername { get; }
        public string SMTPPassword { get; }

        public MailServer(CompanySettings companySettings)
        {
            // A null settings row, or one with an empty SmtpServer, falls through to the system
            // server below.
            if (!string.IsNullOrEmpty(companySettings?.SmtpServer))
            {
                SMTPServer = companySettings.SmtpServer;
                // Missing columns default to port 25, no authentication and SSL type 0.
                SMTPPort = companySettings.SmtpPort ?? 25;
                SMTPRequiredAuthentication = companySettings.SmtpRequiredAuthentication ?? false;
                SMTPUseSSL = (SSLType)(companySettings.SmtpUseSsl ?? 0);
                SMTPFrom = companySettings.SmtpFrom;
                SMTPUsername = companySettings.SmtpUsername;
                SMTPPassword = companySettings.SmtpPassword;
                return;
            }
            string system = HelperUtility.GetThisServerDataManagerHostAddress("MailServer");
            // An empty setting gives an empty object, so every field takes its default: null
            // strings, port 25, no authentication and SSLType.No.
            JObject server = string.IsNullOrEmpty(system) ? new JObject() : JObject.Parse(system);
            SMTPServer = (string)server["SMTPServer"];
            SMTPPort = (int?)server["SMTPPort"] ?? 25;
            SMTPRequiredAuthentication = (bool?)server["SMTPRequiredAuthentication"] ?? false;
            // The SSL type is parsed from text, and a missing or unparsable value becomes
            // SSLType.No.
            SMTPUseSSL = Enum.TryParse((string)server["SMTPUseSSL"], out SSLType ssl) ? ssl : SSLType.No;
            SMTPFrom = (string)server["SMTPFrom"];
            SMTPUsername = (string)server["SMTPUsername"];
            SMTPPassword = (string)server["SMTPPassword"];
        }
    }
}
