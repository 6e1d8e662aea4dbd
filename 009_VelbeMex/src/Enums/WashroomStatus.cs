namespace VelbeMex.Enums
{
    /// <summary>
    /// Where a washroom task stands: created, accepted by a cleaner, being cleaned, done. The numbers are stored.
    /// </summary>
    public enum WashroomTaskStatus
    {
        Created = 0,
        Accepted = 1,
        InProgress = 2,
        Completed = 3,
    }

    /// <summary>
    /// Where the cleaning of a washroom area (or area group) stands: nothing to do, tasks waiting, tasks accepted,
    /// being cleaned.
    /// </summary>
    public enum WashroomProgressStatus
    {
        Clean = 0,
        TaskPending = 1,
        TaskAccepted = 2,
        Cleaning = 3,
    }
}
