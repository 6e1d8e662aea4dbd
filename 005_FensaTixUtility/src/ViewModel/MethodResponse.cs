namespace Meta.Response
{
    /// <summary>
    /// The outcome of a domain call: an HTTP-like status code and a message.
    /// </summary>
    public class MethodResponse
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
    }
}
