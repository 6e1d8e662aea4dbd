/*
 * Area event kinds, numbered 4 to 7 rather than from 1.
 */
namespace VelbeMex.Enums
{
    public enum AreaEventType
    {
        AreaOverCrowded = 4,
        AreaRequiredAttention = 5,
        WashroomThresholdBreached = 6,
        AreaSmartOccupancyDiscrepancy = 7,
    }
}
