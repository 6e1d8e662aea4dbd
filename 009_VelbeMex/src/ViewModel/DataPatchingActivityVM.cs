/*
 * Log record of a data patch; data type, granularity and trigger source are ints, not the enums
 * used by DataPacthingVM.
 */
namespace VelbeMex.ViewModel
{
    public class DataPatchingActivityVM : LogBaseVM
    {
        public int DataType { get; set; }
        public int GranularityType { get; set; }
        public string GranularityTypeId { get; set; }
        public int TriggerSource { get; set; }
        public long PatchedByUserId { get; set; }
        public string Message { get; set; }
    }
}
