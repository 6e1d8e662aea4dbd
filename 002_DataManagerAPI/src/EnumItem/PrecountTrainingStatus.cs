namespace DataManagerAPI.EnumItem
{
    /// <summary>
    /// Where a pre-count model's training stands (PrecountTrainLogs.PrecountTrainingStatus).
    /// </summary>
    public enum PrecountTrainingStatus
    {
        None = 0,
        Training = 1,
        Trained = 2,
    }
}
