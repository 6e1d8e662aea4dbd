/*
 * Staff event kinds valued 1 to 4, covering staff, shifts, wages and links.
 */
namespace VelbeMex.Enums
{
    public enum StaffEventType
    {
        Staff = 1,
        ShiftPreferenece = 2,
        ShiftWage = 3,
        StaffRelationLink = 4,
    }
}
