namespace FensaTix.TORTELIOException
{
    /// <summary>
    /// A value the callee needs is empty.
    /// </summary>
    public class EmptyValueException : TORTELIOException
    {
        public EmptyValueException(string valueName) : base(valueName + " is empty")
        {
        }
    }

    /// <summary>
    /// What the callee looked for does not exist.
    /// </summary>
    public class NotFoundException : TORTELIOException
    {
        public NotFoundException(string name) : base(name + " not found")
        {
        }
    }

    /// <summary>
    /// A device's stored production stage is not a stage of its production line.
    /// </summary>
    public class InvalidProductionStageException : TORTELIOException
    {
        public InvalidProductionStageException() : base("The device's production stage is not in its production line")
        {
        }
    }

    /// <summary>
    /// A device was asked to jump over the stage after its current one.
    /// </summary>
    public class SkipProductionStageException : TORTELIOException
    {
        public SkipProductionStageException(string currentStage) : base("Production stage skipped: the device is at " + currentStage)
        {
        }
    }
}
