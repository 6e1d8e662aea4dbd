/*
 * How a washroom task started: Auto (0, the default), Manual or QR.
 */
namespace VelbeMex.Enums
{ 
    public enum WashroomTaskTriggerType
    {
        Auto = 0,
        Manual = 1,
        QR = 2,
    }
}
