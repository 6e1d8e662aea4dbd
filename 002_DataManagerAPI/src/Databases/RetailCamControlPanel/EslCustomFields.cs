namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class EslCustomFields {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        /// <summary>
        /// Foreign key behind Users.EslCustomFields; null where no user is linked.
        /// </summary>
        public Nullable<long> UserId { get; set; }
    
        public virtual Users User { get; set; }
    }
}
