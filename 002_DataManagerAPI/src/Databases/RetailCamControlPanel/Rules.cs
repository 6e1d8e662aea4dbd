namespace DataManagerAPI.Databases.RetailCamControlPanel {
    public partial class Rules {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public bool IsActive { get; set; }
        public string Params { get; set; }
        /// <summary>
        /// The kind of rule (a FensaTix.TORTELIOEnum.RuleType value): ClientServer_RuleFactory builds its class from it.
        /// </summary>
        public int RuleType { get; set; }
    }
}
