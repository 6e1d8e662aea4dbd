namespace FensaTix.TORTELIOEnum
{
    // The verification enums (the FFC names are the same enums: FensaTix.FFCEnum usings point here).

    /// <summary>
    /// The audit stage of a device under verification: verified, tuned, audited, QC'd and certified with its site.
    /// </summary>
    public enum VerificationAuditStage
    {
        VerifyStart = 1,
        VerifyCompleted = 2,
        TuningStart = 3,
        TuningInProgress = 4,
        TuningCompleted = 5,
        TuningClosed = 6,
        FootfallTuningCompleted = 7,
        AuditCompleted = 8,
        QcCompleted = 9,
        QcRejected = 10,
        SiteRejected = 11,
        SiteCertified = 12
    }

    /// <summary>
    /// What started a reverification (the callers parse it from a number).
    /// </summary>
    public enum ReverificationTriggerSource
    {
    }

    /// <summary>
    /// Why a device is reverified (the callers parse it from a number).
    /// </summary>
    public enum ReverificationReason
    {
    }
}
