using System;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// Record of an app deployed for a company.
    /// </summary>
    public class AppInstanceVM
    {
		public long Id { get; set; }
		public long CompanyId { get; set; }
        /// <summary>
        /// type: tortelio, microservices, custom
        /// </summary>
        public int AppType { get; set; }
        /// <summary>
        /// app name which is the primary ID, recommended to use 4 or 6 random letters
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Logo shown for the app.
        /// </summary>
        public string Logo { get; set; }
        /// <summary>
        /// base url of the app
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// Seriveplan ID from billingmodel server
        /// </summary>
        public long AppTemplateId { get; set; }
        public string Version { get; set; }

        public string Permission { get; set; }

        /// <summary>
        /// Port kept as a string.
        /// </summary>
        public string MariaDbport { get; set; }
		public string YamlfileLocation { get; set; }

        public DateTime CreatedUtcDateTime { get; set; }
	}
}
