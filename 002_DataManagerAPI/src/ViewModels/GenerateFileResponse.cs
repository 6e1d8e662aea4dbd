namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// Outcome of writing a file: where it can be fetched, or why it failed.
    /// </summary>
    public class GenerateFileResponse
    {
        public bool IsSuccessful { get; set; }
        public string FilePath { get; set; }
        public string ErrorMessage { get; set; }
    }
}
