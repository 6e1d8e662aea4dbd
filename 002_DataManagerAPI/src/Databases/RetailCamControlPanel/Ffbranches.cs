/*
 * A company's branch: code, name, Timezone and Offset as text, an IsDeleted flag, an optional
 * active date range and an optional link to a user.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class Ffbranches {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string Timezone { get; set; }
        public string Offset { get; set; }
        public bool IsDeleted { get; set; }
        public Nullable<System.DateTime> ActiveCcFareCalFromDate { get; set; }
        public Nullable<System.DateTime> ActiveCcFareCalToDate { get; set; }
        /// <summary>
        /// Foreign key behind Users.Ffbranches; null where no user is linked.
        /// </summary>
        public Nullable<long> UserId { get; set; }
    
        /// <summary>
        /// Deleting a tracked user sets UserId to null on its tracked branches, through the
        /// context's ClientSetNull.
        /// </summary>
        public virtual Users User { get; set; }
    }
}
