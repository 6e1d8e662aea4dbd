/*
 * Approval state of a service request. New is 0, so an unset value reads as New.
 */
namespace VelbeMex.Enums
{
    public enum ServiceRequestApprovalStatus
    {
        New = 0,
        Approved = 1,
        Disapproved = 2,
    }
}
