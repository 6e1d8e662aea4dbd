/*
 * Image references for one area, keyed by a Guid; ImagePath, CompanyIcon and MainPageDisplayImages
 * are each stored as a single string.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class AreaSpaceImages {
        public System.Guid Id { get; set; }
        public long AreaId { get; set; }
        public string ImagePath { get; set; }
        public string CompanyIcon { get; set; }
        public string MainPageDisplayImages { get; set; }
    }
}
