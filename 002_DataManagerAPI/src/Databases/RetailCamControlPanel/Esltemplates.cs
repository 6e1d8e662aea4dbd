namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class Esltemplates {
        public long Id { get; set; }
        public string CompanyCode { get; set; }
        /// <summary>
        /// Foreign key behind Users.Esltemplates; null where no user is linked.
        /// </summary>
        public Nullable<long> UserId { get; set; }
        public string TemplateName { get; set; }
        /// <summary>
        /// The label model (EslModelEnum), whose pixel size the EslModelDetail setting gives.
        /// </summary>
        public int EslModel { get; set; }
        /// <summary>
        /// What the labels of this template show (EslUsageType).
        /// </summary>
        public int UsageType { get; set; }
        /// <summary>
        /// The template's items as the JSON of an EslTemplateDetail.
        /// </summary>
        public string TemplateJsonObject { get; set; }
    
        public virtual Users User { get; set; }
    }
}
