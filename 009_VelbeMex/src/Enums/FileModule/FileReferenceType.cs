/*
 * What a stored file refers to, valued 1 to 6. The values cover device maps, walk tests and
 * billing documents.
 */
namespace VelbeMex.Enums.FileModule
{
    public enum FileReferenceType
    {
        DeviceStartEndMap = 1,
        DevicePathMap = 2,
        DeviceWalkTest = 3,
        PredictedBillingSummary = 4,
        ActualBillingSummary = 5,
        Statement = 6
    }
}
