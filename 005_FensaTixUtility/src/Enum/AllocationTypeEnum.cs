namespace FensaTix.RetailCamControlPanel.Enums
{
    /// <summary>
    /// The other events of a counter's allocation history (AllCounterAllocationHistories.AllocationType), after
    /// VelbeMex.Enums.AllocationType's Allocation (1) and DeAllocation (2).
    /// </summary>
    public enum AllocationTypeEnum
    {
        transfer = 3,
        blocked = 4,
        unblocked = 5,
    }
}
