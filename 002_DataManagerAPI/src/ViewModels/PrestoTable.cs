namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One generated table script.
    /// </summary>
    public class PrestoTable
    {
        public string Content { get; set; }
    }
}
