namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class CustomReports {
        public long Id { get; set; }
        public Nullable<long> UserId { get; set; }
    
        public virtual Users User { get; set; }
    }
}
