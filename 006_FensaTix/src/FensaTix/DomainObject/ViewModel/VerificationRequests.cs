using FensaTix.TORTELIOEnum;

namespace FensaTix.DomainObject.ViewModel
{
    /// <summary>
    /// A change of a verification workspace's status; a null field is left as it is.
    /// </summary>
    public class UpdateWorkspaceStatusRequest
    {
        public int? Qualification { get; set; }
        public int? Readiness { get; set; }
    }

    /// <summary>
    /// The tuning stage a device's verification moves to.
    /// </summary>
    public class UpdateTuningStageRequest
    {
        public VerificationAuditStage TuningStage { get; set; }
    }

    /// <summary>
    /// Why and from where a device is sent back to verification.
    /// </summary>
    public class ReverificationRequest
    {
        public ReverificationTriggerSource ReverificationTriggerSource { get; set; }
        public ReverificationReason ReverificationReason { get; set; }
    }
}
