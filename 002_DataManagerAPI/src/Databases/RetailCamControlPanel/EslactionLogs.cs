namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class EslactionLogs {
        public long Id { get; set; }
        /// <summary>
        /// The EslActionID of the action.
        /// </summary>
        public int EslActionId { get; set; }
        public string EslSerial { get; set; }
        /// <summary>
        /// The user who acted: 0 for a module, -1 for a caller that is not a user.
        /// </summary>
        public long UserId { get; set; }
        public System.DateTime ActionDateTime { get; set; }
    }
}
