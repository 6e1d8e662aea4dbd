namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class Companies {
        public long Id { get; set; }
        public string CompanyName { get; set; }
        public string CompanyCode { get; set; }
        public bool IsDeleted { get; set; }
        public bool FensaTix { get; set; }
        /// <summary>
        /// Foreign key behind Users.Companies; null where no user is linked.
        /// </summary>
        public Nullable<long> UserId { get; set; }
    
        public virtual Users User { get; set; }
    }
}
