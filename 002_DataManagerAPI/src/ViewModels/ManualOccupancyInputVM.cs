using DataManagerAPI.EnumItem;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// A ground-truth occupancy value entered by hand for a branch or an area.
    /// </summary>
    public class ManualOccupancyInputVM
    {
        public DataRetrievalLevel DataLevel { get; set; }
        public long DataID { get; set; }
        public PeopleType peopleType { get; set; }
        public int Value { get; set; }
        public long BranchItBelongsTo { get; set; }
    }
}
