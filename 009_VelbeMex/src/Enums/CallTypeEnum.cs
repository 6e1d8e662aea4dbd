/*
 * Kinds of follow-up call, valued 3 to 5 and 7 to 11, so 1, 2 and 6 name no member. The display
 * label comes from the Description text, not the member name. CatchUp, for example, shows as
 * "Manual trigger", and several texts carry bracketed tags that also appear in member names.
 */
using System.ComponentModel;

namespace VelbeMex.Enums
{
    public enum CallTypeEnum
    {
        [Description("No response to email after lead creation (TORTELIO)")]
        NoResponseAfterInitialEmailSent = 3,

        [Description("Manual trigger")]
        CatchUp = 4,

        [Description("Proposal sent but no reply (TORTELIO)")]
        ProposalSentButNoReply = 5,

        [Description("Proposal sent but no reply (NW)(NC)")]
        ProposalSentButNoReply_NWNC = 7,

        [Description("CRM- Still considering (TORTELIO)")]
        CRMStillConsidering_TORTELIO = 8,

        [Description("Partner Evaluation (TORTELIO)")]
        PartnerEvaluation_TORTELIO_Odoo = 9,
        
        [Description("Initial Sales Call (NC/NW)")]
        InitialSalesCall_NCNW_Odoo = 10,
        
        [Description("NW Gather Design Requirement (NW)")]
        NWGatherDesignRequirement_NW_Odoo = 11,
    }
}
