/*
 * An amenity string attached to one area within a company, keyed by a Guid.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class AreaSpaceAmenities {
        public System.Guid Id { get; set; }
        public long AreaId { get; set; }
        public long CompanyId { get; set; }
        public string Amenity { get; set; }
        /// <summary>
        /// UniqueName is a second string label stored beside Amenity.
        /// </summary>
        public string UniqueName { get; set; }
    }
}
