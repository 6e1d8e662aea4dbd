/*
 * Record of an app instance owned by one company: an integer AppType, a name, a port and a file
 * location kept as strings, a URL and a creation time.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class AppInstances {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public int AppType { get; set; }
        public string Name { get; set; }
        public string MariaDbport { get; set; }
        public string YamlfileLocation { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// The name marks it as UTC, but DateTime carries no zone here, so the value is whatever
        /// the writer stored.
        /// </summary>
        public System.DateTime CreatedUtcDateTime { get; set; }
    }
}
