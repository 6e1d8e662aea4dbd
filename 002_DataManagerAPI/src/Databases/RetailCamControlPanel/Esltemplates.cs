namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class Esltemplates {
        public long Id { get; set; }
        public string CompanyCode { get; set; }
        /// <summary>
        /// Foreign key behind Users.Esltemplates; null where no user is linked.
        /// </summary>
        public Nullable<long> UserId { get; set; }
    
        public virtual Users User { get; set; }
    }
}
