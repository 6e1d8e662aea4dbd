namespace VelbeMex.ViewModel
{
    /// <summary>
    /// Response envelope; the defaults describe a success with no error.
    /// </summary>
    public class ApiResponse
    {
        /// <summary>
        /// HTTP return code
        /// </summary>
        public int Status { get; set; } = 200;

        /// <summary>
        /// error message to be shown to user in frontend (blank string to hide)
        /// </summary>
        public string Error { get; set; } = "";

        /// <summary>
        /// error code to identify error, 0 if blank
        /// </summary>
        public int ErrorCode { get; set; } = 0;

        /// <summary>
        /// default message appended to json response (for debugging purposes)
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// serialized data returned
        /// </summary>
        public object Data { get; set; }
    }
}
