namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class CustomReports {
        public long Id { get; set; }
        /// <summary>
        /// Foreign key behind Users.CustomReports; null where no user is linked.
        /// </summary>
        public Nullable<long> UserId { get; set; }
    
        public virtual Users User { get; set; }
    }
}
