// Stand-in for Meta.Response.MethodResponse of the internal Meta library (no package serves it): the outcome of a
// domain step as an HTTP-like status code and a message.
namespace Meta.Response
{
    /// <summary>
    /// The outcome of a step: 200 when it was done, 500 when it was refused.
    /// </summary>
    public class MethodResponse
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
    }
}
