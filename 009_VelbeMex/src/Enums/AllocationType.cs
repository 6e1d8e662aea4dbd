namespace VelbeMex.Enums
{
    /// <summary>
    /// A counter given to a site or taken from it, as kept in AllCounterAllocationHistories.AllocationType
    /// (the same column also holds the values of RetailCamControlPanel.Enums.AllocationTypeEnum).
    /// </summary>
    public enum AllocationType
    {
        Allocation = 1,
        DeAllocation = 2,
    }
}
