/*
 * One usage session of an area, keyed by SessionId, with optional start and end times and an
 * integer SessionDuration.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class AreaUsageSessions {
        public long SessionId { get; set; }
        public long AreaId { get; set; }
        /// <summary>
        /// Both times are nullable while SessionDuration is not, so a duration can be stored with
        /// neither end set.
        /// </summary>
        public Nullable<System.DateTime> SessionStartDateTime { get; set; }
        public Nullable<System.DateTime> SessionEndDateTime { get; set; }
        public int SessionDuration { get; set; }
    }
}
