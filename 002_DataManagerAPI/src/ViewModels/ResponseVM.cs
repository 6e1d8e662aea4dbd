namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// Outcome of a service call: success or an error text, with optional data.
    /// </summary>
    public class ResponseVM
    {
        public ResponseVM()
        {
        }

        /// <summary>
        /// A response with its data and outcome; the message is also the error text of a failure.
        /// </summary>
        public ResponseVM(object data, bool success, string message)
        {
            Data = data;
            IsSuccessful = success;
            Message = message;
            if (!success) ErrorMessage = message;
        }

        public bool IsSuccessful { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
        public object Data { get; set; }
        public object ExtraInformation { get; set; }

        /// <summary>
        /// IsSuccessful under the name the bus jobs read.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool Success { get => IsSuccessful; set => IsSuccessful = value; }

        public static ResponseVM CreateSuccess(string message)
        {
            return new ResponseVM { IsSuccessful = true, Message = message };
        }

        public static ResponseVM CreateFail(string errorMessage)
        {
            return new ResponseVM { IsSuccessful = false, ErrorMessage = errorMessage };
        }
    }

    /// <summary>
    /// A ResponseVM whose data has a known type.
    /// </summary>
    public class ResponseWithDataVM<T> : ResponseVM
    {
        public new T Data { get; set; }
    }
}
