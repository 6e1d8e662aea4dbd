using FensaTix.TORTELIOEnum;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// The verification workspace of one counter: its device (null when no camera has the counter's company serial),
    /// its audit stage and whether the counter is disabled.
    /// </summary>
    public class VerificationWorkspace
    {
        public FensaTix.DomainObject.Device.Device Device { get; set; }
        public VerificationAuditStage AuditStage { get; set; }
        public bool IsCounterDisabled { get; set; }
    }
}
