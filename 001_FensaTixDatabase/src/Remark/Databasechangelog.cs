/*
 * One applied changeset as Liquibase records it in its change log table, where Id, Author and
 * Filename together name the changeset.
 */
using System;

namespace FensaTix.Database.Remark
{
    public partial class Databasechangelog
    {
        public string Id { get; set; }
        public string Author { get; set; }
        public string Filename { get; set; }
        public DateTime Dateexecuted { get; set; }
        public int Orderexecuted { get; set; }
        public string Exectype { get; set; }
        /// <summary>
        /// Liquibase compares this checksum on later runs to detect an edited changeset.
        /// </summary>
        public string Md5sum { get; set; }
        public string Description { get; set; }
        public string Comments { get; set; }
        public string Tag { get; set; }
        public string Liquibase { get; set; }
        public string Contexts { get; set; }
        public string Labels { get; set; }
        public string DeploymentId { get; set; }
    }
}
