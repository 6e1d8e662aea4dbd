namespace FensaTix.TORTELIOException
{
    /// <summary>
    /// An error of the FensaTix domain with a code for the caller (also called FFCException).
    /// </summary>
    public class TORTELIOException : System.Exception
    {
        public int ErrorCode { get; set; }

        public TORTELIOException(string message, int errorCode = 0) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// A value of the given type is not one the callee knows.
    /// </summary>
    public class InvalidTypeException : TORTELIOException
    {
        public InvalidTypeException(string message, string value) : base($"{message}: {value}")
        {
        }
    }

    /// <summary>
    /// A device's path map collection is still under way, so no other can start.
    /// </summary>
    public class PathmapCollectioninProgressException : TORTELIOException
    {
        public PathmapCollectioninProgressException() : base("Pathmap collection in progress")
        {
        }
    }
}
