/*
 * An area within a branch: name, code, integer type, optional group type, whether it follows its
 * site's operating hours, and an IsDeleted flag.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class Ffareas {
        public long Id { get; set; }
        public long BranchId { get; set; }
        public string Name { get; set; }
        public string AreaCode { get; set; }
        public int AreaType { get; set; }
        /// <summary>
        /// Nullable Guid, the same type as AreaGroupTypes.Id, so an area may belong to no group
        /// type.
        /// </summary>
        public Nullable<Guid> AreaGroupTypeId { get; set; }
        public bool FollowSiteOperatingHour { get; set; }
        public bool IsDeleted { get; set; }
    
        /// <summary>
        /// BranchId above holds the key of this Branch navigation property.
        /// </summary>
        public virtual Ffbranches Branch { get; set; }
    }
}
