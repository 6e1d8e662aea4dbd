/*
 * Lists the states of an accuracy audit, valued 0 to 21 with no gaps. Each state carries a display
 * text through DescriptionAttribute. Values are set explicitly, so reordering members keeps every
 * number, but renumbering one changes what a stored or sent integer maps to.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum AccuracyAuditStatus
    {
        /// <summary>
        /// Pending is 0, so default(AccuracyAuditStatus) and any unset field read as Pending rather
        /// than as an unnamed value.
        /// </summary>
        [Description("Pending")]
        Pending = 0,
        [Description("Pending - No Video/Live View")]
        PendingNoLiveView = 1,
        /// <summary>
        /// Some texts start with a bracketed letter, (F), (C) or (E). That prefix is part of the
        /// display string only, so code that matches on texts must include it.
        /// </summary>
        [Description("(F) Suspected Faulty Device")]
        SuspectedFaultyDevice = 2,
        [Description("(C) Ceiling Height not Compatible")]
        CeilingHeightNotCompatible = 3,
        [Description("(C) Counting Usage not Compatible")]
        CountingUsageNotCompatible = 4,
        [Description("(C) Position not Ideal")]
        PositionNotIdeal = 5,
        [Description("(C) Pending Payment")]
        PendingPayment = 6,
        [Description("(C) Pending Tuning Instructions")]
        PendingTuningInstructions = 7,
        [Description("(C) Live View Blocked")]
        LiveViewBlocked = 8,
        [Description("(C) Site / Device Not Ready")]
        SiteDeviceNotReady = 9,
        [Description("Param Uploaded, Pending Applied To Device")]
        ParamUploadedPendingAppliedToDevice = 10,
        [Description("(C) Ticket Raised - Scheduled Walk Test")]
        TicketRaisedScheduledWalkTest = 11,
        [Description("(C) Ticket Raised - Device Offline")]
        TicketRaisedDeviceOffline = 12,
        [Description("Second Line QC")]
        SecondLineQC = 13,
        [Description("Not Ready - Less Than 3 Days Data for QC")]
        NotReadyLessThan3DaysDataForQC = 14,
        [Description("(E) Ticket Raised - Not All Counters Online")]
        TicketRaisedNotAllCountersOnline = 15,
        [Description("(E) Ticket Raised - Others")]
        TicketRaisedOthers = 16,
        [Description("(C) Ticket Raised - Live View Blocked")]
        TicketRaisedLiveViewBlocked = 17,
        [Description("(C) Ticket Raised - Significant Live View Changed")]
        TicketRaisedSignificantLiveViewChanged = 18,
        [Description("(C) Ticket Raised - Param Changed by End User/Reseller")]
        TicketRaisedParamChangedByEndUserReseller = 19,
        [Description("(C) Ticket Raised - 24-hr Site Operating Hour")]
        TicketRaised24hrSiteOperatingHour = 20,
        /// <summary>
        /// QCDone is the highest value, 21. A new state takes 22.
        /// </summary>
        [Description("QC Done")]
        QCDone = 21
    }
}
