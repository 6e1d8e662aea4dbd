/*
 * Links one area to one Esl record through a Guid EslId, keyed by a Guid.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class EslAreaSpaceLinks {
        public System.Guid Id { get; set; }
        public long AreaId { get; set; }
        public System.Guid EslId { get; set; }
    }
}
