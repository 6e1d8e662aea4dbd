namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// Outcome of a service call: success or an error text, with optional data.
    /// </summary>
    public class ResponseVM
    {
        public bool IsSuccessful { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
        public object Data { get; set; }
        public object ExtraInformation { get; set; }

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
